/*
 * Serializable equipment rarity levels, ordered from Common up to Legendary.
 */
using System;
using UnityEngine;

[Serializable]
public enum EquipmentRarity
{
    Common,
    Rare,
    Epic,
    Legendary
}
