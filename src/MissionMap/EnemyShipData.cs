using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.Quests;

namespace MissionMap
{
    /// <summary>
    /// Rolled enemy: level around the player's, faction, ship and escorts, crew, cargo, gold and
    /// experience.
    /// </summary>
    public class EnemyShipData
    {
        private const int PIRATE_SPAWN_CHANCE = 1;
        // The crewamount is calculated depending upon this formula:
        // 10(base plus random(0 to 20)) + 5*(playerLevel - 3 + level)
        private const int CREW_LEVEL_FACTOR = 5;
        private const int CREW_RANDOM_FACTOR = 20;
        private const int CREW_BASE = 10;

        public const int LEVEL_RANGE = 3; // Difference between player level and that of foes

        public readonly string Name;
        public readonly bool LocalisedName;
        public readonly int Level;
        public readonly FactionType Faction;
        public readonly InventoryItem GoldReward;
        public readonly ShipType ShipType;
        public readonly ShipType[] Adds;
        public readonly float LevelBarAmount;
        public int Experience;
        
        private bool UseLowerTierShips;

        #region Quest variables
        public bool MainQuestEnemy;
        public bool StoryQuestEnemy;
        public readonly bool IsMainQuest;
        public readonly bool IsStoryQuest;
        #endregion

        System.Collections.ICollection quests;


        public EnemyShipData(int playerLevel, bool singleSpawn = false)
        {
            // Negative levels count as 0.
            playerLevel = Mathf.Max(0, playerLevel);
            // Seed level offset
            if (playerLevel <= 2)
                this.Level = UnityEngine.Random.Range(0, playerLevel + LEVEL_RANGE + 1);
            else
                this.Level = UnityEngine.Random.Range(playerLevel - LEVEL_RANGE, playerLevel + LEVEL_RANGE);


            // Seed faction
            int factionCount = Enum.GetNames(typeof(FactionType)).Length;
            // Either faction 1 or a random faction id from 1 up to the number of factions.
            this.Faction = (FactionType)(UnityEngine.Random.Range(0f, factionCount / ((float)1)) < PIRATE_SPAWN_CHANCE
                ? 1 :
                UnityEngine.Random.Range(1, factionCount));
            // Seed names
            this.Name = GetGameplayNames.GetRandomShipName(this.Faction);
            this.LocalisedName = false;

            // From player level 20 on, lower tier ships may be rolled
            if (playerLevel >= CREW_RANDOM_FACTOR && !singleSpawn)
            {
                int useLowerTier = UnityEngine.Random.Range(0, 2);
                UseLowerTierShips = useLowerTier == 1 ? true : false;
            }

            List<ShipType> rolledEnemies = QuestGenerator.GetEnemies(this.Level, UseLowerTierShips);

            // The first rolled ship is the main enemy, the rest become Adds; Adds stays null when
            // there are none.
            ShipType = rolledEnemies[0];
            rolledEnemies.RemoveAt(0);

            if (rolledEnemies.Count > 0)
            {
                Adds = rolledEnemies.ToArray();
            }

            // Seed Crew Amount
            this.CrewAmount = CREW_BASE + UnityEngine.Random.Range(0, CREW_RANDOM_FACTOR) + Mathf.Max(0, CREW_LEVEL_FACTOR * (playerLevel - LEVEL_RANGE + this.Level));

            // Define max and min level bars
            float minLevel = playerLevel - LEVEL_RANGE;
            float maxLevel = playerLevel + LEVEL_RANGE;
            // 0 at player level −3, 1 at +3; at low levels it can fall outside 0..1 since the
            // level roll is not centred there.
            this.LevelBarAmount = (this.Level - minLevel) / (maxLevel - minLevel);
            this.Experience = RewardManager.GetExperienceFromCombatLevel(this.Level);

            // 2 to 6 item types growing with experience; e.g. 500 experience gives 3 + 2 = 5.
            int itemTypeAmount = Mathf.Clamp(3 + (Experience - 100) / 200, 2, 6);

            // Seed items
            Cargo = RewardManager.GetReward(Experience, itemTypeAmount);
            // One entry is assumed to be gold, so it is not counted as cargo.
            this.CargoAmount = Mathf.Max(0, this.Cargo.Length - 1);

            // Check for Double Resources powerup
            if (Singleton<PowerUpsManager>.Instance.HasActivePowerUp(PowerUpType.DoubleResources))
            {
                // Gold entries of type None are skipped, so the powerup doubles goods only.
                for (int i = 0; i < this.Cargo.Length; i++)
                {
                    InventoryItem currentCargo = this.Cargo[i];
                    if (currentCargo.Type == ItemType.None)
                    {
                        continue;
                    }

                    this.Cargo[i].Amount *= 2;
                }
            }

            this.GoldReward = Array.Find(this.Cargo, x => x.Type == ItemType.None);
            if (GoldReward != null)
            {
                // Gold is pulled out of Cargo so loot loops only see goods.
                this.Cargo = Array.FindAll(this.Cargo, x => x.Type != ItemType.None);
            }
        }

        /// <summary>
        /// The chained constructor already rolled faction and name; both are replaced here.
        /// </summary>
        public EnemyShipData(int playerLevel, FactionType faction, bool singleSpawn = false) : this(playerLevel, singleSpawn)
        {
            this.Faction = faction;
            this.Name = GetGameplayNames.GetRandomShipName(faction);
        }

        // Creating a new instance from this constructor will overwrite name localisation!
        public EnemyShipData(int playerLevel, FactionType faction, string nameKey, bool localisedName = false, bool singleSpawn = false) : this(playerLevel, singleSpawn)
        {
            this.Faction = faction;
            this.Name = nameKey;
            this.LocalisedName = localisedName;
        }

        public EnemyShipData(int playerLevel, FactionType faction, string nameKey, ShipType shipType, bool localisedName = false, bool singleSpawn = false) : this(playerLevel, singleSpawn)
        {
            this.Faction = faction;
            this.Name = nameKey;
            this.LocalisedName = localisedName;

            this.ShipType = shipType;
        }

        /// <summary>
        /// Quest enemies take fixed level, ship, experience and gold and carry no cargo; crew uses
        /// the quest level twice in the level term.
        /// </summary>
        public EnemyShipData(MainQuestProperties mainQuest)
        {
            MainQuestline mainQuestDatabase = Singleton<Database>.Instance.MainQuestline;
            this.Level = mainQuest.LevelRequired;
            this.Faction = FactionType.None;
            this.Name = mainQuestDatabase.GetEnemyName(mainQuest.ID);
            ShipType = mainQuest.Enemy;
            this.CrewAmount = CREW_BASE + UnityEngine.Random.Range(0, CREW_RANDOM_FACTOR) + Mathf.Max(0, CREW_LEVEL_FACTOR * (Level - LEVEL_RANGE + Level));
            this.Experience = mainQuest.Experience;
            this.GoldReward = new InventoryItem(ItemType.None, mainQuest.Reward);
            this.Cargo = new InventoryItem[0];

            // Quest
            IsMainQuest = true;
        }

        public EnemyShipData(StoryQuestProperties storyQuest)
        {
            var questline = Singleton<Database>.Instance.StoryQuestline;
            this.Level = storyQuest.LevelRequired;
            this.Faction = FactionType.None;
            this.Name = questline.GetEnemyName(storyQuest.ID);
            this.CrewAmount = CREW_BASE + UnityEngine.Random.Range(0, CREW_RANDOM_FACTOR) + Mathf.Max(0, CREW_LEVEL_FACTOR * (Level - LEVEL_RANGE + Level));
            this.GoldReward = new InventoryItem(ItemType.None, storyQuest.Reward);
            this.Cargo = new InventoryItem[0];

            var shipIndex = Singleton<Database>.Instance.GetShipIndex(Singleton<Account>.Instance.CurrentShipId.Property, true);
            // Entering a story quest fight resets the current ship's health modifier to full.
            PlayerData.PlayerHealthModifiers[shipIndex] = 1f;

            //Quest
            IsStoryQuest = true;
        }

        public InventoryItem[] Cargo
        {
            get;
            protected set;
        }

        public int CargoAmount
        {
            get;
            protected set;
        }

        public int CrewAmount
        {
            get;
            protected set;
        }

        public void SetTutorial() 
        {
            Cargo = new InventoryItem[]
            {
                new InventoryItem(ItemType.Lumber, 5)
            };
        }

        public void SetCrewAmount(int newAmount)
        {
            CrewAmount = newAmount;
        }

        /// <summary>
        /// Check if the cargo on this ship contains anything required by quests. Used for quest-generation purposes
        /// </summary>
        /// <returns>True if the cargo contains a required resource</returns>
        public bool HasQuestItem()
        {
            // Gold is already removed from Cargo, so every entry is checked.
            for (int i = 0; i < Cargo.Length; i++)
            {
                if (QuestManager.IsItemRequiredByQuest(Cargo[i].Type))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Check if this ship belongs to a faction required by quests. Used for quest-generation purposes
        /// </summary>
        /// <returns>True if this ship is of a faction a quest requires</returns>
        public bool HasQuestFaction()
        {
            return QuestManager.IsFactionRequiredByQuest(Faction);
        }

        /// <summary>
        /// Called when the player kills a ship and the properties are read to generate rewards and quest progression. Note that this only
        /// applies in combat, and not for other (hostile) ships destroying each other.
        /// </summary>
        public void ResolveSuccessfulCombat(bool hasBoarded)
        {
            Account account = Singleton<Account>.Instance;
            // Add the loot
            int count = Cargo.Length;
            // Without boarding each good yields half its amount.
            for (int i = 0; i < count; i++)
            {
                var resource = this.Cargo[i];
                if (resource.Type != ItemType.None)
                    account.AddInventoryItem(InventoryType.ShipInventory, hasBoarded ? resource : new InventoryItem(resource.Type, resource.Amount/2f));
            }

            // Faction progress counts one kill per resolved combat.
            QuestManager.HandleProgression(Faction, 1);

            // Add gold
            if (GoldReward != null)
                account.HardCurrency += (int)GoldReward.Amount;

            // Add Experience
            account.GainExperience(Experience);
        }
    }
}
