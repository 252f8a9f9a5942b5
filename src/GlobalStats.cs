/*
 * Inspector-edited asset that holds hub economy and upgrade tuning: prices, stack sizes, upgrade
 * strengths and curves. It also defines three serializable record types used in its tables. Each
 * lookup method returns a neutral value (0 or null) when its table is empty. Level-based lookups
 * clamp the level into the table's range instead of throwing, so out-of-range levels reuse the
 * first or last entry.
 */
using System;
using UnityEngine;
using WelbeVel.Hub;
using WelbeVel.Tools;

[Serializable]
[CreateAssetMenu(fileName = "GlobalStats", menuName = "Warships/GlobalStats", order = 1)]
public class GlobalStats : ScriptableObject
{
    public const int MaxUpgradeLevel = 4;
    public ItemStats[] ItemStats;

    [Header("Global Upgrade Values")]
    public float[] GlobalUpgradeValues;
    public AnimationCurve Affinity;

    /// <summary>
    /// Starts as an empty array so the Length check in GetStructureExperience works on a freshly
    /// created asset.
    /// </summary>
    public StructureExperience[] StructureStats = new StructureExperience[0];
    public float CrewSpeedBonus = 10f;
    public float CrewReloadBonus = 10f;

    [Header("Tavern")]
    public int CommanderPrice;
    public MinMax CrewPrice;
    [Header("Atelier")]
    public float FlagsMaxPrice;
    public float SailsMaxPrice;
    public float SailsUpgradeMaxPrice;
    public float SailsUpgradeStrength;
    [Header("BlackSmith")]
    public float AmmoMaxPrice;
    public float GunsMaxUpgradePrice;
    public float GunsUpgradeStrength;
    [Header("Market")]
    public int StackMinutes = 60;
    public int GlobalStackSize = 250;
    [Header("Warehouse")]
    public MinMax WarehouseMaxStackSize;
    [Header("ShipYard")]
    public MinMax ShipInventorySpace;
    public int CombinedPurchaseCost;
    public AnimationCurve UpgradeCurve;
    public ShipStatistics[] ShipStats;

    public float GetStructureExperience(int level)
    {
        if (StructureStats.Length == 0) { return 0f; }
        // With three entries, level 7 reads index 2 and level -1 reads index 0.
        int tempLevel = Mathf.Clamp(level, 0, StructureStats.Length - 1);
        return StructureStats[tempLevel].UpgradeLevel;
    }

    public int GetItemGoldStats(ItemType itemType)
    {
        if (ItemStats == null || ItemStats.Length == 0) { return 0; }

        // Array.Find returns the first entry whose ItemType matches, so with duplicate types only
        // the first is priced. It returns null when none matches, which gives a price of 0.
        ItemStats tempStats = Array.Find(ItemStats, delegate (ItemStats a)
        {
            return a.ItemType == itemType;
        });

        if (tempStats == null) { return 0; }
        return tempStats.BasePrice;
    }

    public ShipStatistics GetShipStats(UpgradeSlotType type)
    {
        if (ShipStats == null || ShipStats.Length == 0) { return null; }
        // Returns null when no entry has this slot type, so callers must check the result before
        // reading Value or CommanderBoost.
        ShipStatistics tempStats = Array.Find(ShipStats, delegate (ShipStatistics a)
        {
            return a.Type == type;
        });
        return tempStats;
    }

    public float GetGlobalUpgradeValues(int level)
    {
        if (GlobalUpgradeValues == null || GlobalUpgradeValues.Length == 0) { return 0f; }
        // Same clamping as for structure experience: a level past the end returns the last
        // configured value.
        level = Mathf.Clamp(level, 0, GlobalUpgradeValues.Length - 1);
        return GlobalUpgradeValues[level];
    }
}

[Serializable]
public class StructureExperience
{
    public float UpgradeLevel;
}

[Serializable]
public class ItemStats
{
    public ItemType ItemType;
    public ItemTier Tier;
    public int TierNumber;
    public int BasePrice;
    public int BuyPrice;
    public int SellPrice;
}

[Serializable]
public class ShipStatistics
{
    public UpgradeSlotType Type;
    public float Value;
    public float CommanderBoost;
}
