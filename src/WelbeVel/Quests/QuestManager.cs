using UnityEngine;
using System.Collections.Generic;
using WelbeVel.Analytics;
using WelbeVel.SocialPlatforms;

namespace WelbeVel.Quests
{

    /// <summary>
    /// This class handles the Instantiation of missions, including initialisation on start up and <see cref="Account"/> loading etc.
    /// This class also provides the interface that can handle requests from various game mode openings such as the conversation HUB.
    /// </summary>
    public class QuestManager
    {
        /// <summary>
        /// Upper bound on active quests; every CreateQuest overload returns null once
        /// TotalQuestsCount equals this value, so the list never grows past it through those paths.
        /// </summary>
        public const int QUESTS_MAX = 4;

        /// <summary>
        /// Concrete quest data types known to the quest system, base type first.
        /// </summary>
        public static readonly System.Type[] QuestTypes = new System.Type[]
        {
            typeof(QuestData),
            typeof(SettlementQuestMissionData),
            typeof(SettlementDeliverQuestData),
            typeof(SettlementConvoyQuestData),
            typeof(SettlementKillQuestData),
            typeof(SettlementSimpleKillQuestData),
            typeof(MainStoryQuestData),
            typeof(StoryQuestData),
        };


        /// <summary>
        /// Contains true if the corresponding <see cref="ItemType"/> is required by any <see cref="Quest"/> in the game.
        /// </summary>
        protected static bool[] itemRequired = new bool[21];

        /// <summary>
        /// Contains true if the corresponding <see cref="FactionType"/> is required by any <see cref="Quest"/> in the game.
        /// </summary>
        protected static bool[] factionRequired = new bool[System.Enum.GetNames(typeof(FactionType)).Length];

        /// <summary>
        /// Contains true if the corresponding <see cref="LocationID"/> is required by any <see cref="Quest"/> in the game.
        /// </summary>
        protected static bool[] locationRequired = new bool[29];

        /// <summary>
        /// Called when a quest is successfully claimed.
        /// </summary>
        public static System.Action<QuestData> OnQuestClaimed;

        /// <summary>
        /// The total count of <see cref="Quests"/>.
        /// </summary>
        static public int TotalQuestsCount { get; protected set; }

        /// <summary>
        /// The List of <see cref="Quest"/> that are currently active and in progress for the player. 
        /// Length defined in QUESTS_MAX.
        /// </summary>
        static public List<Quest> Quests = new List<Quest>(QUESTS_MAX);

        /// <summary>
        /// Check that the Quest manager has been initialised, used in the singleton getters.
        /// </summary>
        static bool init = false;

        /// <summary>
        /// Return the quest currently active in a settlement - if any.
        /// </summary>
        public static Quest GetCurrentSettlementQuestData()
        {
            // Matches the settlement mission type and anything derived from it, so deliver, convoy
            // and kill settlement quests are found too. Returns null when no settlement quest is
            // active.
            System.Type type = typeof(SettlementQuestMissionData);
            return Quests.Find(a => a.QuestData.GetType() == type || a.QuestData.GetType().IsSubclassOf(type));
        }

        static public Quest MainQuest { get; protected set; }
        static public Quest StoryQuest { get; protected set; }

        /// <summary>
        /// Called when the game first opens, adds all previously loaded Quests into the Quests list.
        /// </summary>
        static public void Initialise()
        {
            // TotalQuestsCount is taken from the saved account data and then kept in step with
            // Quests by hand; HandleRequirements and the create methods index Quests by it, so the
            // two must stay equal.
            TotalQuestsCount = Account.Instance.QuestData.Property.Count;
            // Clearing first lets Initialise run again without duplicating quests.
            Quests.Clear();
            for (int i = 0; i < TotalQuestsCount; i++)
            {
                Quests.Add(new Quest(Account.Instance.QuestData.Property[i]));
            }
            // The handler is subscribed only on the first call, so repeated initialisation does
            // not add it twice.
            if (!init)
                HubEvents.OnItemAmountChanged += HubEvents_OnItemAmountChanged;
            // Requirement flags are rebuilt from the freshly loaded quests before init is set.
            HandleRequirements();
            init = true;
        }



        /// <summary>
        /// Runs only if an instance of this otherwise static class is collected; the subscription
        /// itself is static.
        /// </summary>
        ~QuestManager()
        {
            HubEvents.OnItemAmountChanged -= HubEvents_OnItemAmountChanged;
        }

        static void HubEvents_OnItemAmountChanged(InventoryType inventory, ItemType item)
        {
            // Ship stock is read once because it feeds both the collect total and the deliver
            // update below.
            var inventoryItem = InventoryBehaviour.GetInventoryAmount(Account.Instance.ShipInventory.Property, item);
            // Collect progress counts hub and ship stock together; for example 3 in the hub and 2
            // on the ship set collect quests for that item to 5.
            uint amount = (uint)(InventoryBehaviour.GetInventoryAmount(Account.Instance.HubInventory.Property, item) + inventoryItem);
            HandleProgression(item, amount);
            // Deliver quests only count what is carried on the ship, so they are updated only when
            // the ship inventory changed.
            if (inventory == InventoryType.ShipInventory)
            {
                amount = (uint)inventoryItem;
                Quest[] quests = Quests.FindAll(x => x.QuestType == QuestType.Deliver && x.ItemType == item).ToArray();
                HandleProgression(quests, amount);
            }
            HubEvents.InventoryUpdated();
        }

        /// <summary>
        /// Useful Get wrapper for accessing the main quest.
        /// </summary>
        static public Quest GetMainQuest()
        {
            // The getters initialise on demand and then warn, so a missing startup call still
            // yields data.
            if (!init)
            {
                Initialise();
                Debug.LogWarning("QuestManager has not been initialised! has QuestManager.Initialise() been called correctly?: GetMainQuest()");
            }
            // Looks in the active list, not the MainQuest property; returns null if no listed
            // quest has a main quest ID.
            return Quests.Find(x => x.MainQuestID != MainQuestID.None);
        }


        /// <summary>
        /// Returns an array of <see cref="Quest"/> that have the corresponding <see cref="LocationID"/>.
        /// </summary>
        static public Quest[] GetQuestsByLocationID(LocationID locationID)
        {
            if (!init)
            {
                Initialise();
                Debug.LogWarning("QuestManager has not been initialised! has QuestManager.Initialise() been called correctly? : GetQuestsByLocationID()");
            }
            // In the hub, quests with no location are shown alongside hub quests; elsewhere only
            // exact location matches count. Quests with ShowInActiveQuest off are always excluded.
            if (locationID == LocationID.Hub)
            {
                return Quests.FindAll(x => ((x.QuestData.LocationID == locationID || x.QuestData.LocationID == LocationID.None) && x.QuestData.ShowInActiveQuest)).ToArray();
            }
            else
            {
                return Quests.FindAll(x => (x.QuestData.LocationID == locationID && x.QuestData.ShowInActiveQuest)).ToArray();
            }
        }

        /// <summary>
        /// Returns an array of the collect and kill <see cref="Quest"/>s.
        /// </summary>
        static public Quest[] GetHubQuests()
        {
            if (!init)
            {
                Initialise();
                Debug.LogWarning("QuestManager has not been initialised! has QuestManager.Initialise() been called correctly?: GetHubQuests()");
            }
            return Quests.FindAll(x => (x.QuestType == QuestType.Collect || x.QuestType == QuestType.Kill)).ToArray();
        }

        /// <summary>
        /// Returns the first <see cref="Quest"/> with the corresponding <see cref="Quest.QuestID"/>.
        /// </summary>
        static public Quest GetQuestByID(int questID)
        {
            Quest first = Quests.Find(x => x.QuestID == questID);
            return first;
        }

        /// <summary>
        /// Returns wheither or not a <see cref="ItemType"/> is required by any <see cref="Quest"/> in the game.
        /// </summary>
        static public bool IsItemRequiredByQuest(ItemType item)
        {
            // The enum value indexes a fixed-size array; a value of 21 or more throws.
            return itemRequired[(int)item];
        }

        /// <summary>
        /// Returns wheither or not a <see cref="FactionType"/> is required by any <see cref="Quest"/> in the game.
        /// </summary>
        static public bool IsFactionRequiredByQuest(FactionType item)
        {
            return factionRequired[(int)item];
        }

        /// <summary>
        /// Returns wheither or not a <see cref="LocationID"/> is required by any <see cref="Quest"/> in the game.
        /// </summary>
        static public bool IsLocationRequiredByQuest(LocationID item)
        {
            // Same as items but sized 29.
            return locationRequired[(int)item];
        }


        /// <summary>
        /// Removes the current progress of the specified <see cref="Quest"/>.
        /// </summary>
        static public void AbandonQuest(Quest quest)
        {
            // Only a quest already in the list is abandoned; an unknown quest is ignored without
            // saving or events.
            Quest first = Quests.Find(x => x == quest);
            if (first != null)
            {
                first.QuestData.AbandonQuest();
                first.RemoveQuest();
                Quests.Remove(quest);
                // Kept equal to Quests.Count, which HandleRequirements relies on.
                TotalQuestsCount--;
                Save();
                HubEvents.QuestListUpdated();
            }
        }

        static public void ClaimQuest(Quest questID, Vector3 UIPosition, LocationID location = LocationID.None)
        {
            Quest quest = Quests.Find(x => x == questID);
            if (quest == null)
            {
                Debug.LogError("Unable to find specified Quest");
                return;
            }
            Account account = Account.Instance;
            // Custom quests and quests with no item take nothing from the inventory on claim.
            if (quest.ItemType != ItemType.None && quest.QuestType != QuestType.Custom)
            {
                if (quest.QuestType == QuestType.Collect)
                {
                    int amount = account.GetItemCount(InventoryType.HubInventory, quest.ItemType);
                    // When the hub holds too little, the hub amount is taken from the hub and
                    // the rest from the ship. For example, needing 10 with 6 in the
                    // hub removes 6, then 4 from the ship.
                    if (amount < quest.Amount)
                    {
                        var remaindingItemsRequired = quest.Amount - amount;
                        account.RemoveInventoryItem(InventoryType.HubInventory, new InventoryItem(quest.ItemType, amount));
                        account.RemoveInventoryItem(InventoryType.ShipInventory, new InventoryItem(quest.ItemType, remaindingItemsRequired));
                    }
                    else
                    {
                        account.RemoveInventoryItem(quest.RewardInventory, new InventoryItem(quest.ItemType, quest.Amount));
                    }
                }
                else
                {
                    account.RemoveInventoryItem(quest.RewardInventory, new InventoryItem(quest.ItemType, quest.Amount));
                }
            }
            bool rewardState = false;

            // Rewards are paid only once and never for custom quests; those just get marked
            // claimed and the quest data decides the outcome.
            if (!quest.RewardClaimed && quest.QuestType != QuestType.Custom)
            {
                // No reward item means the reward is paid in hard currency.
                if (quest.RewardType == ItemType.None)
                {
                    account.HardCurrencyProperty.AddCurrency((int)quest.Reward, UIPosition);
                }
                else
                {
                    // An active double-resources power-up doubles item rewards; a reward of 5
                    // becomes 10.
                    bool doubleMissions = PowerUpsManager.Instance.HasActivePowerUp(PowerUpType.DoubleResources);
                    var inventory = quest.RewardInventory;
                    // If the hub cannot hold the (possibly doubled) reward, it goes to the ship
                    // instead.
                    if (quest.RewardInventory == InventoryType.HubInventory && !account.InventoryHasSpace(InventoryType.HubInventory, quest.RewardType, (int)quest.Reward * (doubleMissions ? 2 : 1)))
                        inventory = InventoryType.ShipInventory;

                    // Cast to long before multiplying so the doubled amount cannot overflow an
                    // int.
                    account.AddInventoryItem(inventory, new InventoryItem(quest.RewardType, (long)quest.Reward * (doubleMissions ? 2 : 1)));
                }
                // The quest data decides whether the quest is finished; only then is it removed.
                rewardState = quest.QuestData.ClaimQuest(UIPosition, location);
            }
            else
            {
                quest.RewardClaimed = true;
                rewardState = quest.QuestData.ClaimQuest(UIPosition, location);
            }

            // A quest whose data returns false stays active even though its reward may already
            // have been paid.
            if (rewardState)
            {
                quest.RemoveQuest();
                Quests.Remove(quest);
                TotalQuestsCount = TotalQuestsCount - 1;
            }

            // Requirements are rebuilt before saving so flags match the list that was stored.
            HandleRequirements();
            Save();
            HubEvents.QuestListUpdated();
            // Stats, analytics and OnQuestClaimed fire on every successful find, even when the
            // quest was not removed.
            PlayerStatsManager.Instance.IncrementStat(PlayerStatsUpdater.Quest_Completed, 1);
            SocialStatsManager.Instance.IncrementCollection(PlayerStatsUpdater.Quest_Completed, 1);
            AnalyticsManager.CreateEvent("Quests", "Claimed " + quest.QuestType + " quest");
            OnQuestClaimed?.Invoke(quest.QuestData);
        }


        /// <summary>
        /// Defaults all required values to false.
        /// </summary>
        static public void ClearRequirements()
        {
            for (int i = 0; i < itemRequired.Length; i++)
            {
                itemRequired[i] = false;
            }

            for (int i = 0; i < factionRequired.Length; i++)
            {
                factionRequired[i] = false;
            }

            for (int i = 0; i < locationRequired.Length; i++)
            {
                locationRequired[i] = false;
            }
        }

        /// <summary>
        /// Evaluates each <see cref="Quest"/> in the game to see which quest requirements are currently needed by the player.
        /// </summary>
        static public void HandleRequirements()
        {
            ClearRequirements();
            // Loops by TotalQuestsCount, not Quests.Count, so a mismatch between them would skip
            // quests or index out of range.
            for (int i = 0; i < TotalQuestsCount; i++)
            {
                switch (Quests[i].QuestType)
                {
                    case QuestType.Kill:
                        // Kill quests flag their faction only while unfinished.
                        if (Quests[i].CurrentAmount < Quests[i].Amount)
                            factionRequired[(int)Quests[i].FactionType] = true;
                        break;
                    case QuestType.Collect:
                        if (Quests[i].CurrentAmount < Quests[i].Amount)
                        {
                            itemRequired[(int)Quests[i].ItemType] = true;
                        }
                        else if (Quests[i].CurrentAmount >= Quests[i].Amount)
                        {
                            // A finished collect quest flags location index 1 rather than its own
                            // location.
                            locationRequired[1] = true;
                        }
                        break;
                    case QuestType.Deliver:
                        if (Quests[i].CurrentAmount < Quests[i].Amount)
                        {
                            itemRequired[(int)Quests[i].ItemType] = true;
                        }
                        else if (Quests[i].CurrentAmount >= Quests[i].Amount)
                        {
                            // A finished deliver quest flags its destination instead of the item.
                            locationRequired[(int)Quests[i].LocationID] = true;
                        }
                        break;
                    case QuestType.ReachLocation:
                        locationRequired[(int)Quests[i].LocationID] = true;
                        break;
                    case QuestType.ReachLevel:
                        break;
                    case QuestType.Custom:
                        LocationID[] _requiredLocations = Quests[i].QuestData.GetRequiredLocations();
                        // Custom quests may return null when they need no locations.
                        if (_requiredLocations != null)
                        {
                            for (int j = 0; j < _requiredLocations.Length; j++)
                            {
                                locationRequired[(int)_requiredLocations[j]] = true;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Additive mode adds to current progress (kills); otherwise progress is overwritten with
        /// an absolute count such as inventory totals. Requirements are rebuilt either way.
        /// </summary>
        static void HandleProgression(Quest[] _quests, uint amount, bool additive = false)
        {
            int length = _quests.Length;
            if (additive)
            {
                for (int i = 0; i < length; i++)
                {
                    _quests[i].CurrentAmountIncrease(amount);
                }
            }
            else
            {
                for (int i = 0; i < length; i++)
                {
                    _quests[i].SetCurrentAmount(amount);
                }
            }
            HandleRequirements();
        }

        /// <summary>
        /// Update the progression of all quests with the corresponding <see cref="FactionType"/>.
        /// </summary>
        static public void HandleProgression(FactionType factionType, uint amount)
        {
            QuestType _rootType = QuestType.Kill;
            Quest[] _quests = Quests.FindAll(x => x.QuestType == _rootType && x.FactionType == factionType).ToArray();
            // Kills accumulate and are saved right away.
            HandleProgression(_quests, amount, true);
            Save();
        }

        static public void HandleProgression(ItemType itemType, uint amount)
        {
            QuestType _rootType = QuestType.Collect;
            Quest[] _quests = Quests.FindAll(x => x.QuestType == _rootType && x.ItemType == itemType).ToArray();
            // Collect progress is set to the total held, not added, and is not saved here.
            HandleProgression(_quests, amount, false);
        }

        static public void HandleProgression(ItemType itemType, LocationID location, uint amount)
        {
            QuestType _rootType = QuestType.Deliver;
            Quest[] _quests = Quests.FindAll(x => x.QuestType == _rootType && x.LocationID == location && x.ItemType == itemType).ToArray();
            HandleProgression(_quests, amount, false);
        }

        static public void HandleProgression(LocationID location)
        {
            QuestType _rootType = QuestType.ReachLocation;
            Quest[] _quests = Quests.FindAll(x => x.QuestType == _rootType && x.LocationID == location).ToArray();
            // Reaching a location sets progress to 1, which completes the single required step
            // these quests are created with.
            HandleProgression(_quests, 1, false);
        }

        /// <summary>
        /// Creates a new active <see cref="Quest"/> for the player with a requirement on the specified faction.
        /// </summary>
        static public Quest CreateQuest(QuestType questType, FactionType factionType, uint amount, uint reward, ItemType rewardType, uint experience)
        {

            if (!init)
            {
                Initialise();
                Debug.LogWarning("QuestManager has not been initialised! has QuestManager.Initialise() been called correctly?");
            }

            // At the cap the quest is not created and null is returned.
            if (TotalQuestsCount == QUESTS_MAX)
                return null;

            Quests.Add(
                new Quest(
                    questType,
                    amount,
                    factionType,
                    ItemType.None,
                    LocationID.None,
                    reward,
                    rewardType,
                    experience,
                    InventoryType.HubInventory,
                    0, MainQuestID.None, StoryQuestID.None)
                );
            TotalQuestsCount++;
            HandleRequirements();
            Save();
            // The new quest is last in the list, so TotalQuestsCount - 1 is its index.
            return Quests[TotalQuestsCount - 1];
        }

        /// <summary>
        /// Creates a new <see cref="Quest"/> from the specified <see cref="Quest"/>.
        /// </summary>
        static public Quest CreateQuest(Quest quest)
        {
            if (!init)
            {
                Initialise();
                Debug.LogWarning("QuestManager has not been initialised! has QuestManager.Initialise() been called correctly?");
            }

            if (TotalQuestsCount == QUESTS_MAX)
                return null;

            Quests.Add(new Quest(quest));
            TotalQuestsCount++;
            HandleRequirements();
            Save();
            HubEvents.QuestListUpdated();
            return Quests[TotalQuestsCount - 1];
        }

        /// <summary>
        /// Creates a new active <see cref="Quest"/> for the player with a requirement to supply.
        /// </summary>
        static public Quest CreateQuest(QuestType questType, ItemType itemType, uint amount, uint reward, ItemType rewardType, uint experience, InventoryType rewardInventory)
        {
            if (!init)
            {
                Initialise();
                Debug.LogWarning("QuestManager has not been initialised! has QuestManager.Initialise() been called correctly?");
            }

            if (TotalQuestsCount == QUESTS_MAX)
                return null;

            // Collect progress starts at 0 regardless of what the player already holds until the
            // next inventory change updates it.
            uint amountIn = 0;
            Debug.Log("<color=yellow>Todo:</color> Set amount from the inventory");
            Quests.Add(new Quest(questType, amount, FactionType.None, itemType, LocationID.None, reward, rewardType, experience, rewardInventory, amountIn, MainQuestID.None, StoryQuestID.None));
            TotalQuestsCount++;
            HandleRequirements();
            Save();
            return Quests[TotalQuestsCount - 1];
        }

        /// <summary>
        /// Creates a new active <see cref="Quest"/> for the player with a requirement to supply then deliver to a set location.
        /// </summary>
        static public Quest CreateQuest(QuestType questType, ItemType itemType, LocationID endLocation, uint amount, uint reward, ItemType rewardType, uint experience, InventoryType rewardInventory)
        {
            if (!init)
            {
                Initialise();
                Debug.LogWarning("QuestManager has not been initialised! has QuestManager.Initialise() been called correctly?");
            }

            if (TotalQuestsCount == QUESTS_MAX)
                return null;

            Quests.Add(new Quest(questType, amount, FactionType.None, itemType, endLocation, reward, rewardType, experience, rewardInventory, 0, MainQuestID.None, StoryQuestID.None));
            TotalQuestsCount++;
            HandleRequirements();
            Save();
            return Quests[TotalQuestsCount - 1];
        }

        /// <summary>
        /// Creates a new active <see cref="Quest"/> for the player with a requirement to reach a set location.
        /// </summary>
        static public Quest CreateQuest(QuestType questType, LocationID endLocation, uint reward, ItemType rewardType, uint experience, InventoryType rewardInventory)
        {
            if (!init)
            {
                Initialise();
                Debug.LogWarning("QuestManager has not been initialised! has QuestManager.Initialise() been called correctly?");
            }

            if (TotalQuestsCount == QUESTS_MAX)
                return null;

            // Reach-location quests need exactly one arrival.
            Quests.Add(new Quest(questType, 1, FactionType.None, ItemType.None, endLocation, reward, rewardType, experience, rewardInventory, 0, MainQuestID.None, StoryQuestID.None));
            TotalQuestsCount++;
            HandleRequirements();
            Save();
            return Quests[TotalQuestsCount - 1];
        }

        /// <summary>
        /// Check if conditions for creating main quest is made.
        /// </summary>
        static public bool CheckMainQuest()
        {
            // The main quest is still incomplete but you have no more to unlock.
            if (Account.Instance.CurrentMainQuestIndex >= Database.Instance.MainQuestline.MainQuestLineProperties.Length)
                return false;

            // The account index points at the next main questline entry.
            var quest = Database.Instance.MainQuestline.MainQuestLineProperties[Account.Instance.CurrentMainQuestIndex];
            if (MainQuest != null && MainQuest.MainQuestID == quest.ID)
            {
                // The Main Quest is the same as the last active one and a level up is not needed, do not recreate the quest.
                if (MainQuest.QuestType != QuestType.ReachLevel || Account.Instance.Level < quest.LevelRequired)
                    return false;
            }

            // Below the required level, a level-up quest stands in until the level is reached.
            if (Account.Instance.Level < quest.LevelRequired)
            {
                // Createa a level up required mainQuest
                CreateMainQuest(QuestType.ReachLevel, (uint)quest.LevelRequired, LocationID.None, 0, ItemType.None, 0, InventoryType.HubInventory, MainQuestID.LevelUp);
                HubEvents.MainQuestUpdated();
                return false;
            }
            // Returns true while the main quest has not yet been accepted so the caller can offer
            // it; once accepted the real quest is built here.
            if (SecurePlayerPrefs.GetInt("AcceptedMainQuest", 0) == 0)
                return true;
            else
            {
                int expGained = RewardManager.GetExperienceFromMainQuestLevel(quest.LevelRequired);
                float rewardCredits = RewardManager.GetMainQuestReward(quest.LevelRequired);
                // The computed reward is written back into the questline entry.
                quest.Reward = (int)rewardCredits;
                CreateMainQuest(QuestType.ReachLocation, (uint)quest.LevelRequired, quest.MissionLocation, (uint)rewardCredits, ItemType.None, (uint)expGained, InventoryType.HubInventory, quest.ID);
                HubEvents.MainQuestUpdated();
                return false;
            }
        }

        static public Quest CreateMainQuest(QuestType questType, uint amount, LocationID endLocation, uint reward, ItemType rewardType, uint experience, InventoryType rewardInventory, MainQuestID mainQuestID)
        {
            if (!init)
            {
                Initialise();
                Debug.LogWarning("QuestManager has not been initialised! has QuestManager.Initialise() been called correctly?: CreateMainQuest()");
            }

            // MainQuest is kept apart from Quests, so it does not count toward QUESTS_MAX or
            // TotalQuestsCount.
            MainQuest = new Quest(new MainStoryQuestData() { QuestType = questType, Amount = amount, LocationID = endLocation, Reward = reward, RewardType = rewardType, Experience = experience, RewardInventory = rewardInventory, MainQuestID = mainQuestID });
            HandleRequirements();
            Save();
            return MainQuest;
        }

        static public void ClearMainQuest()
        {
            MainQuest = null;
        }

        static public void CheckStoryQuest()
        {
            if (Account.Instance.CurrentStoryQuestIndex >= Database.Instance.StoryQuestline.StoryQuestLineProperties.Length)
            {
                return;
            }

            var quest = Database.Instance.StoryQuestline.StoryQuestLineProperties[Account.Instance.CurrentStoryQuestIndex];
            // An unchanged story quest only raises the update event, unless it is a level-up gate
            // the player has passed.
            if (StoryQuest != null && StoryQuest.StoryQuestID == quest.ID)
            {
                if (StoryQuest.QuestType != QuestType.ReachLevel || Account.Instance.Level < quest.LevelRequired)
                {
                    HubEvents.StoryQuestUpdated();
                    return;
                }
            }

            if (Account.Instance.Level < quest.LevelRequired)
            {
                CreateStoryQuest(QuestType.ReachLevel, (uint)quest.LevelRequired, LocationID.None, 0, ItemType.None, 0, InventoryType.HubInventory, StoryQuestID.LevelUp);
                HubEvents.StoryQuestUpdated();
                return;
            }
            else
            {
                // Story rewards use the main-quest reward and experience formulas.
                int expGained = RewardManager.GetExperienceFromMainQuestLevel(quest.LevelRequired);
                float rewardCredits = RewardManager.GetMainQuestReward(quest.LevelRequired);
                quest.Reward = (int)rewardCredits;
                CreateStoryQuest(QuestType.Deliver, (uint)quest.LevelRequired, LocationID.None, (uint)rewardCredits, ItemType.None, (uint)expGained, InventoryType.HubInventory, quest.ID);
                HubEvents.StoryQuestUpdated();
            }
        }

        static public Quest CreateStoryQuest(QuestType questType, uint amount, LocationID endLocation, uint reward, ItemType rewardType, uint experience, InventoryType rewardInventory, StoryQuestID storyQuestID)
        {
            if (!init)
            {
                Initialise();
                Debug.LogWarning("QuestManager has not been initialised! has QuestManager.Initialise() been called correctly?: CreateStoryQuest()");
            }

            // Like the main quest, held outside the active list and cap.
            StoryQuest = new Quest(new StoryQuestData() { QuestType = questType, Amount = amount, LocationID = endLocation, Reward = reward, RewardType = rewardType, Experience = experience, RewardInventory = rewardInventory, StoryQuestID = storyQuestID });
            HandleRequirements();
            Save();
            return StoryQuest;
        }

        static public void ClearStoryQuest()
        {
            StoryQuest = null;
        }

        static void Save()
        {
            // Only the active list is written; MainQuest and StoryQuest are not part of it.
            Account.Instance.SetQuestData(Quests);
        }



    }
}
