/*
 * Serializable weapon slot positions around a ship, plus mortar and range slots.
 */
using System;
using UnityEngine;

[Serializable]
public enum SlotType
{
    Front,
    Right,
    Back,
    Left,
    Mortar,
    Range
}
