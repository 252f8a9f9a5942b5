/*
 * Works out reward gold, item picks and item counts for battle rewards, bonus loot, structure
 * costs and quest requirements, and also holds the experience, gold and ship-upgrade formulas. The
 * player's level, the tier derived from it and the item types allowed at that tier are kept in
 * static fields. Most entry points refresh them first through SetPlayerValues. A gold value is
 * usually scaled by experience against the level-up cost, then shared out across item types. Each
 * share becomes an item count by dividing by that item's BasePrice. GetReward and
 * GetStructureRequirement clear and reuse one static list and hand back ToArray copies of it.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using WelbeVel;

public class RewardManager
{
    // Reward API - everything that is related to rewards should go through here (e.g. supplies that are given after battle, quests, sidequests, etc. (gold, wood, rudder. etc.))

    private static int _level = -1;
    /// <summary>
    /// Both cached values start at -1 so the first SetPlayerValues call never matches them and
    /// always fills _availableItems.
    /// </summary>
    private static int _tier = -1; // maximum tier of items the player can get
    /// <summary>
    /// Index into _availableItems of the last pick made by GetProduce(int), used to avoid picking
    /// the same index twice in a row.
    /// </summary>
    private static int lastProduce = -1; // to add variations
    private static GlobalStats gs;

    /// <summary>
    /// Item types whose tier is at most _tier. It is rebuilt only when the tier changes and stays
    /// null until SetPlayerValues first runs.
    /// </summary>
    private static ItemType[] _availableItems;
    /// <summary>
    /// Used by GetCrewBonus, where this value maps to a bonus of 0.
    /// </summary>
    public const float OneThird = 0.33333334f;


    /// <summary>
    /// Fetches GlobalStats from the Database singleton lazily. While the result is null it retries
    /// on every access and logs an error each time.
    /// </summary>
    private static GlobalStats globalStats
    {
        get
        {
            if (gs == null)
            {
                gs = Singleton<Database>.Instance.GlobalStats;
            }
            if (gs == null)
            {
                Debug.LogError("Can't find GlobalStats!");
            }
            return gs;
        }
    }

    /// <summary>
    /// Updates the cached level from Account on every call, but recomputes the tier and item list
    /// only when the level has changed.
    /// </summary>
    private static void SetPlayerValues()
    {
        int level = Account.Instance.Level;

        if (level == _level) return;
        _level = level;

        // Levels 0-14 give tier 2, 15-29 give 4, 30-44 give 6 and 45-59 give 8. Level 60 gives
        // floor(4)*2+2 = 10, and the tier stays capped at 10 from then on.
        int tier = Mathf.Min(Mathf.FloorToInt((float)_level / 15f) * 2 + 2, 10); // every 15 levels we go up two tiers

        if (tier == _tier) return; // No need to find items, we are in same tier
        _tier = tier;

        _availableItems = Array.FindAll(globalStats.ItemStats, x => (int)x.Tier <= _tier).Select(y=>y.ItemType).ToArray(); // Save Item Types
    }

    /// <summary>
    /// Logs and returns null when either argument is 0. With one reward slot it gives either the
    /// gold itself or one produce worth that gold. With more slots it gives 10-30% as gold and
    /// shares the rest across rewardAmount - 1 produces.
    /// </summary>
    public static InventoryItem[] GetReward(int experience, int rewardAmount)
    {
        if (experience == 0 || rewardAmount == 0)
        {
            Debug.LogError("Experience and RewardAmount cannot be 0");
            return null;
        }

        SetPlayerValues();

        int gold = GetGoldForLevel(_level);
        gold = RandomizeGoldAmount(gold, _level, experience);

        items.Clear();

        if (rewardAmount == 1)
        {
            // The int overload excludes 100, so chance runs 0..99 and the gold-only branch is
            // taken for 61 of the 100 values.
            int chance = UnityEngine.Random.Range(0, 100);

            if (chance <= 60)
            {
                items.Add(new InventoryItem(ItemType.None, gold));
            }
            else
            {
                items.Add(GetProduce(gold));
            }

            return items.ToArray();
        }
        else
        {
            // For example, gold 200 gives a float between 20 and 60, truncated to an int.
            int goldPercentage = (int)UnityEngine.Random.Range(gold * 0.1f, gold * 0.3f);

            items.Add(new InventoryItem(ItemType.None, goldPercentage));

            int rewardAmo = rewardAmount - 1;
            // GetProduces may return fewer entries than rewardAmo when the remaining share runs
            // out early.
            items.AddRange(GetProduces(gold - goldPercentage, rewardAmo));

            return items.ToArray();
        }
    }

    /// <summary>
    /// Draws one item from tiers between the current tier and two above it, capped at 10. It is
    /// valued with the gold of a player ten levels higher but scaled by the current level-up cost.
    /// For example, level 0 with experience 100 gives 300 plus or minus up to 30, which is halved
    /// because tier 4 is below 10.
    /// </summary>
    public static InventoryItem GetBonusLoot(int experience)
    {
        SetPlayerValues();
        int tier = Mathf.Min(_tier + 2, 10);



        ItemType[] itemOptions = Array.FindAll(globalStats.ItemStats, x => ((int)x.Tier >= _tier) && ((int)x.Tier <= tier)).Select(y=>y.ItemType).ToArray(); // Save Item Types





        int gold = GetGoldForLevel(_level + 10);
        gold = RandomizeGoldAmount(gold, _level, experience);

        if (tier < 10) // If we have higher tier available here, we don't need extra gold
        {
            gold /= 2;
        }

        // Uniform pick. Unlike GetProduce(int), this ignores lastProduce.
        int idx = UnityEngine.Random.Range(0, itemOptions.Length);
        ItemType produce = itemOptions[idx];

        // Double resources
        if (Singleton<PowerUpsManager>.Instance.HasActivePowerUp(PowerUpType.DoubleResources))
        {
            gold *= 2;
        }

        // The count is the gold divided by BasePrice, truncated.
        return ConvertValueToProduce(produce, gold);
    }

    /// <summary>
    /// Each preset item's Amount multiplies a base value of experience times the structure-level
    /// modifier. For example, level 2 and experience 1000 give 350. A preset Amount of 2 then makes
    /// 700, which with a BasePrice of 50 becomes 14 items.
    /// </summary>
    public static InventoryItem[] GetStructureRequirement(int level, int experience, InventoryItem[] presetItems)
    {
        // Clears the shared list also used by GetReward.
        items.Clear();

        SetPlayerValues();
       
        int value = (int)(experience * GetStructureModifier(level));

        for (int q = 0; q < presetItems.Length; ++q)
        {
            items.Add(GetProduce(presetItems[q].Type, (int)(value * presetItems[q].Amount)));
        }

        return items.ToArray();
    }

    /// <summary>
    /// Levels 0-3 map to rising fractions. Every other level, including negatives, gets the full 1.
    /// </summary>
    private static float GetStructureModifier(int level)
    {
        if (level == 0) return 0.05f;
        if (level == 1) return 0.15f;
        if (level == 2) return 0.35f;
        if (level == 3) return 0.50f;
        return 1f;
    }

    /// <summary>
    /// One random produce worth half the level's gold, scaled by experience.
    /// </summary>
    public static InventoryItem GetQuestRequirement(int experience)
    {
        SetPlayerValues();
       
        int gold = RandomizeGoldAmount(GetGoldForLevel(_level) / 2, _level, experience);

        return GetProduce(gold);
    }

    /// <summary>
    /// Scales gold by experience over the level-up cost, then adds a random int from -gold/10 up
    /// to, but excluding, gold/10. For example, gold 75 at level 1 (cost 150) with experience 300
    /// becomes 150, then 135..164. Below 10 gold the range is (0,0) and adds nothing.
    /// </summary>
    public static int RandomizeGoldAmount(int gold, int level, int experience)
    {
        gold = (int)((float)gold * ((experience * 1f) / (float)GetExperienceForLevelUp(level)));
        gold += UnityEngine.Random.Range(-(gold / 10), gold / 10);
        return gold;
    }

    /// <summary>
    /// Shares totalPrice over up to rewardsAmount distinct item types. b is the unassigned fraction
    /// and p the share taken by the current pick. The last pick, the last remaining type, or a
    /// remainder of 5% or less takes all of b, after which the loop stops. Truncating each price to
    /// int can leave a little value unassigned.
    /// </summary>
    private static InventoryItem[] GetProduces(int totalPrice, int rewardsAmount)
    {
        List<InventoryItem> items = new List<InventoryItem>();

        // Works on a copy so removing picked types prevents repeats without touching
        // _availableItems.
        _avItems = new List<ItemType>(_availableItems);

        float p;
        float b = 1f;
        ItemType produce;

        int amo = _avItems.Count;

        for(int w = 0; w < rewardsAmount; ++w)
        {
            if(b == 0)
            {
                break;
            }

            // amo mirrors _avItems.Count after each removal.
            produce = _avItems[UnityEngine.Random.Range(0, amo)];
            _avItems.Remove(produce);

            amo--;

            if (w == rewardsAmount - 1 || amo == 0 || b <= 0.05f)
            {
                p = b;
                b = 0;
            }
            else
            {
                // For example, with b = 1 the share is between 0.05 and 0.65. A share of 0.4
                // leaves b = 0.6 for the next pick.
                p = UnityEngine.Random.Range(0.05f, Mathf.Min(b, 0.65f));
                b -= p;
            }

            items.Add(GetProduce(produce, (int)(totalPrice * p)));
        }

        return items.ToArray();
    }

    /// <summary>
    /// Shared result buffer for GetReward and GetStructureRequirement. Both clear it first and
    /// return an array built from it.
    /// </summary>
    private static List<InventoryItem> items = new List<InventoryItem>();
    private static List<ItemType> _avItems = new List<ItemType>();

    /// <summary>
    /// Refreshes player values only when the item list is still null. A later level change reaches
    /// this method only after another method has called SetPlayerValues.
    /// </summary>
    public static InventoryItem GetProduce(int price)
    {
        if (_availableItems == null)
            SetPlayerValues();

        int idx = -1;
        // Rerolls until the index differs from the previous pick, so two calls in a row never give
        // the same item. A list with one item keeps its only index.
        while (idx == -1 || (lastProduce == idx && _availableItems.Length > 1))
        {
            idx = UnityEngine.Random.Range(0, _availableItems.Length);
        }

        lastProduce = idx;

        ItemType produce = _availableItems[idx];

        return ConvertValueToProduce(produce, price);
    }

    /// <summary>
    /// An unknown type yields amount 0. A known type yields at least 1 even when price is below
    /// BasePrice. For example, price 120 with BasePrice 50 gives 2.
    /// </summary>
    private static InventoryItem GetProduce(ItemType type, int price)
    {
        ItemStats stats = Array.Find(globalStats.ItemStats, x => x.ItemType == type);
        if (stats == null) return new InventoryItem(type, 0);
        int amount = Mathf.Max(1, price / stats.BasePrice);

        return new InventoryItem(type, amount);
    }

    /// <summary>
    /// Plain integer division with no minimum, so a value below BasePrice gives a count of 0.
    /// </summary>
    private static InventoryItem ConvertValueToProduce(ItemType produce, int value)
    {
        ItemStats stats = Array.Find(globalStats.ItemStats, x => x.ItemType == produce);
        int basePrice = 0;

        if (stats != null)
        {
            basePrice = stats.BasePrice;
        }

        return new InventoryItem(produce, value / basePrice);
    }

    #region Constants
    /// <summary>
    /// For example, quest level 5 gives 100 + 80 = 180.
    /// </summary>
    public static int GetExperienceFromQuestLevel(int questLevel)
    {
        return 100 + questLevel * 16;
    }

    public static int GetExperienceFromCombatLevel(int questLevel)
    {
        return 100 + questLevel * 9;
    }


    /// <summary>
    /// For example, level 4 needs 300. GetExperienceFillAmount repeats this formula inline, so the
    /// two have to change together.
    /// </summary>
    public static int GetExperienceForLevelUp(int level)
    {
        return 100 + level * 50;
    }

    public static int GetExperienceFromMainQuestLevel(int level)
    {
        return 100 + level * 50;
    }

    /// <summary>
    /// For example, level 2 with 50 experience gives 50 / 200 = 0.25.
    /// </summary>
    public static float GetExperienceFillAmount(int currentLevel, int currentExperience)
    {
        float maxExperience = 100 + currentLevel * 50;
        return currentExperience / maxExperience;
    }

    public static int GetGoldForLevel(int level)
    {
        return 50 + level * 25;
    }

    /// <summary>
    /// Three quarters of the main-quest experience formula. For example, level 2 gives 200 * 0.75 =
    /// 150.
    /// </summary>
    public static int GetMainQuestReward(int level)
    {
        return (int)((100 + level * 50) * 0.75f);
    }

    public static int GetGlobalPrice(float value)
    {
        return Mathf.RoundToInt(globalStats.CombinedPurchaseCost * value);
    }

    public static int GetCommanderPrice(float value)
    {
        return Mathf.RoundToInt(globalStats.CommanderPrice * value);
    }

    /// <summary>
    /// Interpolates between Min and Max by UpgradeCurve evaluated at Level01, then scales by the
    /// statistic's Value. It returns 0 when either argument is null.
    /// </summary>
    public static float GetShipUpgrade(ShipUpgrade shipUpgrade, ShipStatistics shipStatistics, float Level01)
    {
        if (shipUpgrade == null || shipStatistics == null)
        {
            return 0; // no upgrade data
        }

        return Mathf.Lerp(shipUpgrade.Min, shipUpgrade.Max, globalStats.UpgradeCurve.Evaluate(Level01)) * shipStatistics.Value;
    }

    /// <summary>
    /// Rounds the product of CrewPrice.LerpInvert at level01 and the recruit count.
    /// </summary>
    public static int GetCrewPrice(float totalRecruits, float level01)
    {

        return Mathf.RoundToInt(globalStats.CrewPrice.LerpInvert(level01) * totalRecruits);
    }

    /// <summary>
    /// Maps OneThird to 0 and 1 to 1. Values below one third come out negative.
    /// </summary>
    public static float GetCrewBonus(float value)
    {
        return (value - OneThird) / 0.6666666f;
    }

    /// <summary>
    /// Non-zero only for the Speed slot with an id the database resolves, scaled by
    /// SailsUpgradeStrength.
    /// </summary>
    public static float GetSailUpgradeBoost(UpgradeSlotType slotType, string id)
    {
        //Enlarge Sails
        if(slotType != UpgradeSlotType.Speed)
        {
            return 0;
        }

        var db = Singleton<Database>.Instance;
        if (!string.IsNullOrEmpty(id))
        {
            StatsModifiere statsModifiere = db.GetSailUpgrade(id);
            if (statsModifiere != null)
            {
                return statsModifiere.GetBoostValue(slotType) * db.GlobalStats.SailsUpgradeStrength;
            }
        }

        return 0;
    }

    /// <summary>
    /// Non-zero only for the Damage slot with an id the database resolves, scaled by
    /// GunsUpgradeStrength.
    /// </summary>
    public static float GetGunUpgradeBoost(UpgradeSlotType slotType, string id)
    {
        //Enlarge Guns
        if(slotType != UpgradeSlotType.Damage)
        {
            return 0;
        }

        var db = Singleton<Database>.Instance;
        if (!string.IsNullOrEmpty(id))
        {
            StatsModifiere statsModifiere = db.GetGunUpgrade(id);
            if (statsModifiere != null)
            {
                return statsModifiere.GetBoostValue(slotType) * db.GlobalStats.GunsUpgradeStrength;
            }
        }

        return 0;
    }

    /// <summary>
    /// Multiplies the current commander's boost for the slot by that slot's CommanderBoost. It
    /// returns 0 when there is no commander or no stats, and also logs a warning when the slot
    /// stats are missing.
    /// </summary>
    public static float GetCommanderBoost(UpgradeSlotType slotType)
    {
        var CommanderDataObject = Account.Instance.CurrentCommander;
        if (CommanderDataObject != null && Database.Instance.GlobalStats != null)
        {
            var shipStat = Database.Instance.GlobalStats.GetShipStats(slotType);
            if (shipStat != null)
            {
                return CommanderDataObject.GetBoost(slotType).Value * shipStat.CommanderBoost;
            }
            else
            {
                Debug.LogWarning("Unable to find stats of the Commander type of " + slotType);
            }
        }
        return 0;
    }

    /// <summary>
    /// Adds a fixed base per slot (Crew 25, Cargo 15, Reload 2, others 0) to the curve upgrade and
    /// the commander, sail and gun boosts. The sail and gun boosts only count for Speed and Damage
    /// respectively.
    /// </summary>
    public static float CalcUpgrade(UpgradeSlotType slotType, PlayerShipData Data, ShipStats shipStats)
    {

        if(Data == null || shipStats == null)
        {
            Debug.Log("I GET A NULL ERROR HERE");
            return 0;
        }

        float BaseStat = 0;
        switch (slotType)
        {
            case UpgradeSlotType.Crew: BaseStat = 25; break;
            case UpgradeSlotType.Cargo: BaseStat = 15f; break;
            case UpgradeSlotType.Reload: BaseStat = 2f; break;
            default: break;
        }

        UpgradeSlotInfo upgradelvl = shipStats.GetUpgrade(slotType);
        // Missing upgrade info is treated as level 0, so the curve is evaluated at its start.
        float lvl = 0;

        if(upgradelvl != null)
        {
            lvl = upgradelvl.Level01;
        }
        else
        {
            Debug.Log("Stats are null, setting level to 0");
        }

        float Upgrades = RewardManager.GetShipUpgrade(Data.GetShipStats(slotType),
            Singleton<Database>.Instance.GlobalStats.GetShipStats(slotType), lvl) + GetCommanderBoost(slotType) + GetSailUpgradeBoost(slotType, Account.Instance.CurrentSailUpgradeId.Property) + GetGunUpgradeBoost(slotType,Account.Instance.CurrentGunUpgradeId.Property);

        // The factor multiplies the base stat as well as the upgrades.
        float DoubleDamage = 1f;

        if (slotType == UpgradeSlotType.Damage)
        {
            if (Singleton<PowerUpsManager>.Instance.HasActivePowerUp(PowerUpType.DoubleDamage))
            {
                DoubleDamage = 2;
            }
        }

        return (BaseStat + Upgrades) * DoubleDamage;
    }
    #endregion
}
