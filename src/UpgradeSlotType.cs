/*
 * Serializable ship upgrade slots, covering hull, damage, speed, crew, cargo and reload.
 */
using UnityEngine;

[System.Serializable]
public enum UpgradeSlotType
{
    Hull,
    Damage,
    Speed,
    Crew,
    Cargo,
    Reload
}
