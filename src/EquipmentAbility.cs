using System;
using UnityEngine;

[Serializable]
public enum EquipmentAbility
{
    /// <summary>
    /// None is 0, so unset equipment carries no ability.
    /// </summary>
    None,
    Ramming,
    Speed,
    Damage,
    AutoGetLoot
}

//WARNING: THIS ENUM'S ORDER MATTERS. More "Powerful" (more rare) abilities are at the bottom
//This should correspond to the order of the Project_Settings_ScriptableObject XFomerChancePerRarityConversionTable
