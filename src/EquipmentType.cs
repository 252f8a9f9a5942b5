/*
 * Serializable equipment categories, with NotAnEquip marking items that are not equipment.
 */
using System;
using UnityEngine;

[Serializable]
public enum EquipmentType
{
    NotAnEquip,
    Cannon,
    Sail,
    Hull,
    Extra
}
