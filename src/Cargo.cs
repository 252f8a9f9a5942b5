/*
 * Serializable pairing of an item type with an unsigned amount.
 */
using UnityEngine;

[System.Serializable]
public class Cargo {
	public ItemType CargoType;
	public uint CargoAmount;
}
