/*
 * Stores equipment items as strings of percent-separated fields and rebuilds objects from them.
 * Generate rolls a new item's tier, rarity, type and random weight split and returns an
 * eight-field seed. Save writes a seven-field seed without the weights, and Load accepts either,
 * then sets the one stat that matches the item's type. Level, tier and rarity feed a cost formula
 * behind upgrade previews, upgrades and prices, and a stat formula that gives damage, speed or
 * health.
 */
using System;
using WelbeVel;
using UnityEngine;
using WelbeVel.Serialize;

namespace WelbeVel.Equipment
{
    [Serializable]
    public class ItemData
    {
        public EquipmentType Type;
        public EquipmentRarity Rarity;
        public Sprite Icon;
        public int Level;

        /// <summary>
        /// An item counts as empty while this ID is null or empty; in the code here only Load sets
        /// it.
        /// </summary>
        protected string _id = String.Empty;

        public string ID
        {
            get
            {
                return _id;
            }
        }

        public virtual bool IsEmpty
        {
            get
            {
                return String.IsNullOrEmpty(_id);
            }
        }

        public virtual void Upgrade(int value)
        {

        }

        public virtual int GetValue()
        {
            return 0;
        }

        public virtual int GetPrice()
        {
            return 0;
        }

        /// <summary>
        /// Lets callers tell a plain ItemData from EquipmentData, which overrides it to false.
        /// </summary>
        public virtual bool IsBaseClass()
        {
            return true;
        }

        public virtual string Save()
        {
            return String.Empty;
        }

        public virtual void Load(string seed, bool loadIcon = false)
        {

        }
    }

    [Serializable]
    public class EquipmentData : ItemData
    {
        public bool UsePercentage;
        public int Tier;
        public int RarityInt;
        public int Experience;

        public int Damage;
        public int Health;
        public int Speed;
        public bool Purchased;

        public EquipmentData()
        {
        }

        public EquipmentData(string seed, bool loadIcon = false)
        {
            Load(seed, loadIcon);
        }

        /// <summary>
        /// minTier is inclusive and maxTier exclusive, as indices into the five tier weights, so
        /// the defaults cover every tier.
        /// </summary>
        public static string Generate(int minTier = 0, int maxTier = 5, EquipmentType type = EquipmentType.NotAnEquip)
        {
            string newSeed = String.Empty;

            // Generate a value
            int tier = 0;
            int[] weights = { 35, 30, 20, 10, 5 };
            int maxeWeight = 0;
            for (int i = minTier; i < maxTier; i++)
            {
                maxeWeight += weights[i];
            }
            // The integer overload returns 0 to total minus 1. With all five tiers the total is
            // 100 and the running sums are 35, 65, 85, 95 and 100, so a roll of 70 stops at index
            // 2.
            float randomValue = UnityEngine.Random.Range(0, maxeWeight);
            maxeWeight = 0;

            for (int i = minTier; i < maxTier; i++)
            {
                maxeWeight += weights[i];

                if (randomValue < maxeWeight)
                {
                    tier = i;
                    break;
                }
            }
            // Tiers are stored 1-based, so index 2 becomes tier 3.
            tier++;

            // Get a hiererchi
            int rarity = 0;
            weights = new int[] { 55, 25, 19, 1 };
            // The integer roll gives 0 to 100 inclusive. The inclusive test against running sums
            // 55, 80, 99 and 100 gives rarity 0 for 0–55, 1 for 56–80, 2 for 81–99 and 3 only for
            // 100.
            randomValue = UnityEngine.Random.Range(0, 101);

            maxeWeight = 0;

            for (int i = 0; i < 4; i++)
            {
                maxeWeight += weights[i];

                if (randomValue <= maxeWeight)
                {
                    rarity = i;
                    break;
                }

            }

            // Weight of types
            int itemType = type != EquipmentType.NotAnEquip ? (int)type : UnityEngine.Random.Range(1, 4);

            float[] weightOfType;
            // A random type from the line above is 1, 2 or 3, since the integer Range excludes its
            // upper bound.
            if (itemType != (int)EquipmentType.Hull)
            {
                // Hull gets four weights, the others two; the weights always add up to 1.
                weightOfType = new float[2];
            }
            else
            {
                weightOfType = new float[4];
            }

            int length = weightOfType.Length;
            float roundedTotalValue = 1f;

            // Each weight except the last takes a random share of what remains, and the last takes
            // the rest; with two weights, a roll of 0.3 gives 0.3 and 0.7.
            for (int i = 0; i < length; i++)
            {
                if (i + 1 == length)
                {
                    weightOfType[i] = roundedTotalValue;
                    break;
                }
                else
                {
                    randomValue = UnityEngine.Random.Range(0, roundedTotalValue);

                    weightOfType[i] = randomValue;
                    roundedTotalValue -= randomValue;
                }
            }

            string id = System.Guid.NewGuid().ToString();
            // Field order is ID, type, rarity, level, tier, experience, serialized weights and
            // purchased; level and experience start at 0.
            newSeed = id + "%"
                            + itemType + "%"
                            + rarity + "%"
                            + 0 + "%" //level
                            + tier + "%"
                            + 0 + "%" //exp
                            + SerializeToString.XmlSerializeToString(weightOfType) + "%"
                            + false; // purchased

            return newSeed;
        }


        public override string Save()
        {
            string seed = String.Empty;

            // Save leaves out the weights field, so its seed has seven fields, with Purchased at
            // index 6 instead of 7.
            seed = ID + "%"
                   + (int)Type + "%"
                   + RarityInt + "%"
                   + Level + "%"
                   + Tier + "%"
                   + Experience + "%"
                   + Purchased.ToString();

            return seed;
        }

        public override void Load(string seed, bool loadIcon = false)
        {
            if (String.IsNullOrEmpty(seed))
            {
                Debug.LogError("Seed is not valid!");
                return;
            }

            string[] splitLine = seed.Split(new[] { '%' });

            int temp = 0;
            _id = splitLine[0];

            // A failed parse leaves temp at 0, so a bad field loads as 0 instead of keeping the
            // previous field's value.
            Int32.TryParse(splitLine[1], out temp);
            Type = (EquipmentType)temp;

            Int32.TryParse(splitLine[2], out temp);
            RarityInt = temp;
            Rarity = (EquipmentRarity)RarityInt;

            Int32.TryParse(splitLine[3], out temp);
            Level = temp;

            Int32.TryParse(splitLine[4], out temp);
            Tier = temp;

            Int32.TryParse(splitLine[5], out temp);
            Experience = temp;

            // Finds the purchased flag by seed length: a seven-field Save seed has it at index 6
            // and an eight-field Generate seed at index 7. Only the exact text "True" counts as
            // purchased.
            if(splitLine.Length <= 7)
            {
                Purchased = splitLine[6] == "True" ? true : false;
            }
            else if(splitLine.Length >= 8)
            {
                Purchased = splitLine[7] == "True" ? true : false;
            }
            else
            {
                Purchased = false;
            }

            // The icon lookup needs Type and Tier, so it runs after both are parsed.
            if (loadIcon)
            {
                Icon = Singleton<Database>.Instance.GetEquipment(Type, Tier).Icon;
            }

            SetStats();
        }

        private void SetStats()
        {
            int stat = GetStats(Level);

            // Only Cannon, Sail and Hull receive the stat; any other type leaves all three stats
            // unchanged.
            switch (Type)
            {
                case EquipmentType.Cannon:
                    Damage = stat;
                    break;
                case EquipmentType.Sail:
                    Speed = stat;
                    break;
                case EquipmentType.Hull:
                    Health = stat;
                    break;
            }
        }

        public int GetStats(int level)
        {
            float levelModifier = 0.1f * level;
            // With m = 0.1 × level, the base is 2 × (Tier² + Rarity^1.5) × (1 + m + m²). The base
            // is halved, multiplied by 1.5, then scaled by 4 for Cannon, 0.8 for Sail and 15 for
            // Hull. For tier 2, rarity 1, level 0 the base is 10, so a cannon gets 7.5 × 4 = 30
            // damage; at level 10 the factor is 3 and damage is 90.
            float tooldamage = (2f * (float)(Tier * Tier + Mathf.Pow(RarityInt, 1.5f)) * (1 + levelModifier + (levelModifier * levelModifier)));
            float temp = tooldamage / 2f;

            switch (Type)
            {
                case EquipmentType.Cannon:
                    return Mathf.RoundToInt((temp + (temp * 0.5f)) * 4f);
                case EquipmentType.Sail:
                    return Mathf.RoundToInt((temp + (temp * 0.5f)) * 0.8f);
                case EquipmentType.Hull:
                    return Mathf.RoundToInt((temp + (temp * 0.5f)) * 15);
            }

            return 0;
        }

        public int GetDeltaStats(int level)
        {
            // Returns how much the stat would change at the given level, measured against the
            // value the last SetStats stored.
            int deltaStats = GetStats(level);

            switch (Type)
            {
                case EquipmentType.Cannon:
                    deltaStats -= Damage;
                    break;
                case EquipmentType.Sail:
                    deltaStats -= Speed;
                    break;
                case EquipmentType.Hull:
                    deltaStats -= Health;
                    break;
            }

            return deltaStats; ;
        }

        public override int GetValue()
        {
            return CurrentUpgradeValue(Level);
        }

        public override int GetPrice()
        {
            // Price is the next level's cost cubed, with integer division by 4. Tier 2, rarity 1,
            // level 0 gives cost 11 and price 1331 / 4 = 332, so a purchase costs 1660.
            int price = CurrentUpgradeValue(Level + 1);
            return (price * price * price / 4);
        }

        public int GetPurchasePrice()
        {
            return GetPrice() * 5; // money value.
        }

        public void PreviewUpgrade(int value, out int level, out int exp)
        {
            int newLevel = Level;
            int currentExp = Experience;
            int leftOvers;
            int remainder = 0;

            int baseValue = CurrentUpgradeValue(newLevel);

            // value is the experience to add. Each pass fills what the current level still needs,
            // raising the level and zeroing experience, until the rest is too small and becomes
            // the new experience. Example: tier 2, rarity 1, level 0 with 2 experience and value
            // 10. Level 0 needs 5 − 2 = 3, leaving 7, and level 1 needs 11, so the result is level
            // 1 with 7 experience. A value of 0 or less changes nothing.
            while (value > 0)
            {
                leftOvers = CurrentUpgradeValue(newLevel) - currentExp;

                if (value >= leftOvers)
                {
                    newLevel++;
                    value -= leftOvers;
                    currentExp = 0;
                }
                else
                {
                    remainder = value;
                    value = 0;
                }
            }

            currentExp += remainder;

            level = newLevel;
            exp = currentExp;
        }

        public override void Upgrade(int value)
        {
            int newLevel;
            int exp;

            PreviewUpgrade(value, out newLevel, out exp);

            Level = newLevel;
            Experience = exp;

            // Refreshes the type's stat so the new level shows in Damage, Speed or Health.
            SetStats();
        }

        public int CurrentUpgradeValue(int level = -1)
        {
            // The default of -1 means the item's current level.
            if (level == -1)
            {
                level = Level;
            }

            // Cost is 2 × Tier + Rarity + 2 × level × (Tier + Rarity), so tier 2 with rarity 1
            // gives 5 at level 0 and 11 at level 1.
            int currentPrice = Tier * 2 + RarityInt + (2 * level * (Tier + RarityInt));
            return currentPrice;
        }

        public override bool IsBaseClass()
        {
            return false;
        }
    }
}
