/*
 * Builds random quests and caches them per location, collect setting and daily flag in the static
 * GeneratedQuestData list. GetQuests finds or creates a cache entry, fills or trims its list to
 * the requested count and records that count. UpdateQuests later tops each entry back up, and
 * OnAcceptQuest removes an accepted quest from the entries at its location. GenerateQuest picks a
 * kill, deliver or collect quest and sizes its amounts and reward from the account level;
 * GetEnemies turns a level into a list of enemy ships.
 */
using System.Linq;
using UnityEngine;
using WelbeVel;
using WelbeVel.Hub;
using WelbeVel.Tools;
using WelbeVel.UI;
using WelbeVel.Utility;

namespace WelbeVel.Quests
{
    public class QuestGenerator
    {

        /// <summary>
        /// One cache entry. MaxQuests is the count last passed to GetQuests, and Faction is the
        /// faction given when the entry was created.
        /// </summary>
        public class GeneratedQuestsInfo
        {
            public LocationID Location;
            public FactionType Faction;
            public bool NoCollect;
            public bool IsDaily;
            public int MaxQuests;
            public System.Collections.Generic.List<Quest> Quests;
        }

        /// <summary>
        /// Static and shared by all callers; this class never removes an entry.
        /// </summary>
        public static System.Collections.Generic.List<GeneratedQuestsInfo> GeneratedQuestData = new System.Collections.Generic.List<GeneratedQuestsInfo>();


        public class generatedQuests
        {
            public QuestData quests;
        }

        public static void SaveActiveQuestData()
        {
        }

		public static void SaveCurrentQuestData()
		{
		}

		public static Quest GenerateQuest(bool NoCollect, bool isDaily, FactionType faction = FactionType.None, LocationID location = LocationID.None, Difficulty difficulty = Difficulty.Easy)
        {
            QuestData questData = new QuestData();
            
            questData.LocationID = location;



            int questType;
            // Random.Range with int bounds excludes the maximum, so NoCollect draws 0 (kill) or 1
            // (deliver), and otherwise 2 (collect) is also possible.
            if (NoCollect)
            {
                questType = UnityEngine.Random.Range(0, 2);
            }
            else
            {
                questType = UnityEngine.Random.Range(0, 3);
            }

            SettlementAddon returnSettlement = null;
            SettlementAddon enemySettlement = null;

            // With no faction, both settlements stay null, so the kill faction and delivery
            // location are drawn at random below.
            if (faction != FactionType.None)
            {
                NationsInfo nation = NationsManager.GetNationInfo(faction, location);
				
				// A null pick leaves that settlement unset.
				ShopData enemyshop = ArrayHelper.GetRandom(nation.Enemies);
				if (enemyshop != null) {
					enemySettlement = enemyshop.GetAddon<SettlementAddon>();
				}
                ShopData friendlyshop = ArrayHelper.GetRandom(nation.Friends);

				if (friendlyshop != null) {
					returnSettlement = friendlyshop.GetAddon<SettlementAddon>();
				}
            }


            int combatLevel = Singleton<Account>.Instance.Level;
            int exp = RewardManager.GetExperienceFromQuestLevel(combatLevel);
            // Only the first item of a one-item reward is used; its Amount is scaled below.
            InventoryItem reward = RewardManager.GetReward(exp, 1)[0];

            // While BetterQuests is active, every generated quest counts as daily, which triples
            // the reward and the amounts.
            if (Singleton<PowerUpsManager>.Instance.HasActivePowerUp(PowerUpType.BetterQuests))
            {
                isDaily = true;
            }

            if (isDaily)
            {
                reward.Amount *= 3;
            }

            if (questType == 0)
            {
				// Kill count is round(0.5 + 0.1 * level * m), at least m, where m is 3 for daily
				// quests and 1 otherwise. Mathf.RoundToInt rounds halves to even, so level 20
				// gives round(2.5) = 2 normally and round(6.5) = 6 when daily.
				uint Amount = (uint)Mathf.Max(Mathf.RoundToInt(0.5f + 0.1f * combatLevel * (isDaily ? 3 : 1)), isDaily ? 3 : 1);

                questData.QuestType = QuestType.Kill;
                questData.Amount = Amount;
                // Without an enemy settlement, the faction value is drawn from 1 to the number of
                // FactionType names minus one.
                questData.FactionType = enemySettlement != null ? enemySettlement.Faction : (FactionType)UnityEngine.Random.Range(1, System.Enum.GetNames(typeof(FactionType)).Length);
                questData.ItemType = ItemType.None;
                questData.Reward = (uint)reward.Amount;
                questData.RewardType = reward.Type;
                questData.Experience = (uint)exp;
                questData.RewardInventory = InventoryType.HubInventory;
                questData.FactionRewards = NationsManager.GetRelationRewards(faction, true);

                return new Quest(questData);
            }
            else
            {
                InventoryItem req = RewardManager.GetQuestRequirement(exp);

                // The cap applies after daily tripling. Example: 400 daily becomes 1000, not 1200.
                int maxAmount = 1000;
                if (isDaily)
                {
                    req.Amount = Mathf.Min(req.Amount * 3, maxAmount);
                }
                else
                {
                    req.Amount = Mathf.Min(req.Amount , maxAmount);
                }
                

                // Deliver and collect quests pay 1.5 times the kill reward, 4.5 times the base for
                // daily ones; the uint cast below drops any fraction.
                reward.Amount *= 1.5f;

                if (questType == 1)
                {
                    questData.QuestType = QuestType.Deliver;
                    questData.Amount = (uint)req.Amount;
                    questData.FactionType = FactionType.None;
                    questData.ItemType = req.Type;


					// Delivery goes to the friendly settlement if one was picked, otherwise to a
					// random settlement from the Database.
					if (returnSettlement != null) {
						questData.LocationID = returnSettlement.Location;
					} else {
						SettlementAddon returnLoc = Singleton<Database>.Instance.GetRandomSettlement().GetAddon<SettlementAddon>();
						questData.LocationID = returnLoc.Location;
					}
                    questData.Reward = (uint)reward.Amount;
                    questData.RewardType = reward.Type;
                    questData.Experience = (uint)exp;
                    questData.RewardInventory = InventoryType.ShipInventory;
                    // Progress starts from what the ship already carries.
                    questData.CurrentAmount = (uint)Singleton<Account>.Instance.GetItemCount(InventoryType.ShipInventory, req.Type);
                    questData.FactionRewards = NationsManager.GetRelationRewards(faction, true);
                    return new Quest(questData);
                }
                else
                {

                    // Collect progress counts both hub and ship stock.
                    int currAmount = Singleton<Account>.Instance.GetItemCount(InventoryType.HubInventory, req.Type);
                    currAmount += Singleton<Account>.Instance.GetItemCount(InventoryType.ShipInventory, req.Type);

                    questData.QuestType = QuestType.Collect;
                    questData.Amount = (uint)req.Amount;
                    questData.FactionType = FactionType.None;
                    questData.ItemType = req.Type;
                    questData.Reward = (uint)reward.Amount;
                    questData.RewardType = reward.Type;
                    questData.Experience = (uint)exp;
                    questData.RewardInventory = InventoryType.HubInventory;
                    questData.CurrentAmount = (uint)currAmount;
                    questData.FactionRewards = NationsManager.GetRelationRewards(faction, true);
                    return new Quest(questData);
                }
            }
        }

        static ShipType[] enemyIDs = { ShipType.HMS_Draver, ShipType.La_Créole, ShipType.Santa_Sereia, ShipType.La_Estagón, ShipType.HMS_Victory };
        

        /// <summary>
        /// Spends a budget of round(1 + 0.25 * level) on ships, the ship at index i costing
        /// 2^i, taking the costliest first and at most 3 ships. Level 12 gives budget 4: one
        /// index 2 ship.
        /// </summary>
        public static System.Collections.Generic.List<ShipType> GetEnemies(int combatLevel, bool LowerTier)
        {
            System.Collections.Generic.List<ShipType> enemies = new System.Collections.Generic.List<ShipType>();

            // Examples: level 12 gives a budget of 4, and level 10 gives round(3.5) = 4, since
            // halves round to even.
            int enemyValue = Mathf.RoundToInt(1.0f + 0.25f * combatLevel);

            int maxEnemies = 0;

            int length = enemyIDs.Length;
            // Walks from the last, costliest ship type down and buys each type repeatedly while
            // its cost fits. It stops once the budget hits zero or three ships are listed.
            for (int i = length - 1; i >= 0; i--)
            {
                int val = UtilityFunctions.TwoToThePowerOf(i + 1);
                while (val <= enemyValue)
                {
                    if (enemyValue == 0 || maxEnemies >= 3)
                        break;

                    // With LowerTier, a ship at index 2 or higher is swapped for a group of weaker
                    // ones. At index 3 or above, a coin flip can give three ships two indices
                    // lower; otherwise it gives two ships one index lower. Each group spends only
                    // this index's cost.
                    if (i > 1 && LowerTier)
                    {
                        var val2 = Random.Range(0, 2);
                        bool pair = val2 == 1 ? true : false;

                        if (pair && i >= 3)
                        {
                            for (int j = 0; j < 3; j++)
                            {
                                enemies.Add(enemyIDs[i - 2]);
                                maxEnemies++;
                            }
                        }
                        else
                        {
                            for (int j = 0; j < 2; j++)
                            {
                                enemies.Add(enemyIDs[i - 1]);
                                maxEnemies++;
                            }

                        }
                    }
                    else
                    {
                        enemies.Add(enemyIDs[i]);
                        maxEnemies++;
                    }

                    enemyValue -= val;

                    if (enemyValue == 0 || maxEnemies >= 3)
                    { 

                        // Removes only the entry at index 3, so a list of four ends with three.
                        if (enemies.Count > 3)
                        {
                            enemies.RemoveAt(3);
                        }
                        break;
                    }
                }
            }

            return enemies;
        }

        public static void UpdateQuests()
        {
            for (int i = 0; i < GeneratedQuestData.Count; i++)
            {
                GeneratedQuestsInfo genQuests = GeneratedQuestData[i];
                // Tops each entry up to its MaxQuests, using the faction and location stored with
                // it and the default difficulty. Entries that are already full are left unchanged.
                for (int j = genQuests.Quests.Count; j < genQuests.MaxQuests; j++)
                {
                    Quest newQuest = GenerateQuest(genQuests.NoCollect, genQuests.IsDaily, genQuests.Faction, genQuests.Location);
                    genQuests.Quests.Add(newQuest);
                }
            }
        }

        public static Quest[] GetQuests(int maxQuests, bool noCollect, bool isDaily, FactionType faction = FactionType.None, LocationID location = LocationID.None)
        {
            // Faction is not part of the lookup. A later call with the same location, collect
            // setting and daily flag reuses the entry built with the first call's faction.
            GeneratedQuestsInfo genQuests = GeneratedQuestData.Find(a => a.Location == location && a.NoCollect == noCollect && a.IsDaily == isDaily);

            if (genQuests == null)
            {
                genQuests = new GeneratedQuestsInfo();
                genQuests.Location = location;
                genQuests.NoCollect = noCollect;
                genQuests.IsDaily = isDaily;
                genQuests.Faction = faction;
                GeneratedQuestData.Add(genQuests);
            }

            // A new entry gets maxQuests fresh quests. An existing entry grows or shrinks only
            // when the requested count changes, and it keeps the quests it already has. Example: 5
            // cached and a request for 3 drops the last 2. With an unchanged count, quests removed
            // by OnAcceptQuest are not replaced here.
            if (genQuests.Quests == null)
            {
                genQuests.Quests = new System.Collections.Generic.List<Quest>();
                for (int i = 0; i < maxQuests; i++)
                {
                    genQuests.Quests.Add(GenerateQuest(noCollect, isDaily, faction, location));
                }
            }
            else
            {
                if (genQuests.MaxQuests != maxQuests)
                {
                    if(genQuests.Quests.Count < maxQuests)
                    {
                        for (int i = genQuests.Quests.Count; i < maxQuests; i++)
                        {
                            genQuests.Quests.Add(GenerateQuest(noCollect, isDaily, faction, location));
                        }
                    } else
                    {
                        genQuests.Quests.RemoveRange(maxQuests, genQuests.Quests.Count - maxQuests);
                    }
                }
            }
            genQuests.MaxQuests = maxQuests;

            // ToArray copies the list, so changing the returned array does not change the cache.
            return genQuests.Quests.ToArray();
        }

        public static void OnAcceptQuest(Quest quest, LocationID location)
        {
            // FindAll returns an empty list when nothing matches, so an unknown location removes
            // nothing, and QuestListUpdated is still raised. The quest is removed from every entry
            // at the location, whatever its daily or collect setting.
            var genQuests = GeneratedQuestData.FindAll(a => a.Location == location);

            if (genQuests == null)
                return;

            foreach (var quests in genQuests)
            {
                quests.Quests.Remove(quest);
            }

            HubEvents.QuestListUpdated();
        }

    }

}
