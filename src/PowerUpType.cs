using System;
using UnityEngine;

[System.Serializable]//this allows the enum to be foldable
public enum PowerUpType
{
    DoubleExperience,
    DoubleResources,
    DoubleDamage,
    BetterQuests,
    DoubleDefence,
    FasterReload,
    /// <summary>
    /// NumberOfTypes is 6 and must stay last to count the real types.
    /// </summary>
    NumberOfTypes
}
