/*
 * A quest wraps a QuestData object that holds all of its persistent state. The properties read
 * through to it, and only Actived can be written. The constructors fill that data, write a
 * localized description into it, and set the quest ID, either drawn from Account.NewQuestID or
 * passed in. Progress changes raise OnAmountUpdated. RemoveQuest only raises OnQuestRemoved, so
 * listeners do the actual removal.
 */
using System;

namespace WelbeVel.Quests
{
    [Serializable]
    public class Quest
    {
        /// <summary>
        /// The RewardType and RewardClaimed fields below belong to Quest itself and are separate
        /// from _questData.RewardType.
        /// </summary>
        protected QuestData _questData;
        public EventManager.Event OnAmountUpdated;
        public EventManager.Event OnQuestRemoved;

        public ItemType RewardType;
        public bool RewardClaimed;

        public Quest(QuestData questData)
        {
            // Wraps the given instance as it is. The description and ID are left untouched.
            _questData = questData;
        }

        public Quest(QuestType questType, uint amount, FactionType factionType, ItemType itemType, LocationID locationID, uint reward, ItemType rewardType, uint experience, InventoryType rewardInventory, uint currentAmount = 0, MainQuestID mainQuestID = MainQuestID.None, StoryQuestID storyQuestId = StoryQuestID.None)
        {
            _questData = new QuestData();
            _questData.QuestType = questType;
            _questData.Amount = amount;
            _questData.FactionType = factionType;
            _questData.ItemType = itemType;
            _questData.LocationID = locationID;
            _questData.Reward = reward;
            _questData.RewardType = rewardType;
            _questData.Experience = experience;
            _questData.CurrentAmount = currentAmount;
            _questData.RewardInventory = rewardInventory;
            _questData.MainQuestID = mainQuestID;
            _questData.StoryQuestID = storyQuestId;
            // Called for its side effect: it writes _questData.Description. The returned string is
            // discarded.
            GetLocalisedDescription();
            // Every call to this constructor draws a new ID from Account.
            _questData.QuestID = Account.Instance.NewQuestID;
        }

        public Quest(QuestType questType, uint amount, FactionType factionType, ItemType itemType, LocationID locationID, uint reward, ItemType rewardType, uint experience, InventoryType rewardInventory, uint currentAmount, int questID, MainQuestID mainQuestID, StoryQuestID storyQuestId)
        {
            _questData = new QuestData();
            _questData.QuestType = questType;
            _questData.Amount = amount;
            _questData.FactionType = factionType;
            _questData.ItemType = itemType;
            _questData.LocationID = locationID;
            _questData.Reward = reward;
            _questData.RewardType = rewardType;
            _questData.Experience = experience;
            _questData.CurrentAmount = currentAmount;
            _questData.RewardInventory = rewardInventory;
            _questData.MainQuestID = mainQuestID;
            _questData.StoryQuestID = storyQuestId;
            GetLocalisedDescription();
            // Takes the ID from the caller instead of drawing one from Account.
            _questData.QuestID = questID;
        }

        public Quest(Quest quest, bool generateNewID = true)
        {
            // Both quests share the same QuestData object, so a new ID assigned below is seen by
            // the source quest too.
            _questData = quest.QuestData;
            GetLocalisedDescription();
            // When generateNewID is false, the same ID is simply assigned again.
            _questData.QuestID = generateNewID ? _questData.QuestID = Account.Instance.NewQuestID : quest.QuestID;
        }

        #region Properties
        public QuestData QuestData { get { return _questData; } }
        public QuestType QuestType { get { return _questData.QuestType; } }
        public ItemType ItemType { get { return _questData.ItemType; } }
        public MainQuestID MainQuestID { get { return _questData.MainQuestID; } }
        public LocationID LocationID { get { return _questData.LocationID; } }
        public int QuestID { get { return _questData.QuestID; } }
        public uint Amount { get { return _questData.Amount; } }
        public InventoryType RewardInventory { get { return _questData.RewardInventory; } }
        public uint Reward { get { return _questData.Reward; } }
        public uint Experience { get { return _questData.Experience; } }
        public FactionReward[] FactionRewards { get { return _questData.FactionRewards; } }
        public uint CurrentAmount { get { return _questData.CurrentAmount; } }
        public FactionType FactionType { get { return _questData.FactionType; } }
        public StoryQuestID StoryQuestID { get { return _questData.StoryQuestID; } }
        public bool Actived { get { return _questData.Actived; } set { _questData.Actived = value; } }
        #endregion

        #region public methods
        public void RemoveQuest()
        {
            if (OnQuestRemoved != null)
            {
                OnQuestRemoved();
            }
        }

        public void CurrentAmountIncrease(uint amount)
        {
            // The count is not capped at Amount, and listeners are notified after every increase.
            _questData.CurrentAmount += amount;
            if (OnAmountUpdated != null)
            {
                OnAmountUpdated();
            }
        }

        public void SetCurrentAmount(uint amount)
        {
            // Replaces the count outright, unlike CurrentAmountIncrease, and still notifies
            // listeners.
            _questData.CurrentAmount = amount;
            if (OnAmountUpdated != null)
            {
                OnAmountUpdated();
            }
        }

        public string GetLocalisedDescription()
        {
            switch (_questData.QuestType)
            {
                case QuestType.Kill:
                    // The plural form is used only when Amount is greater than 1, so 0 or 1 takes
                    // the singular. Amount 3 with faction X builds the key
                    // "Quests/Faction_X_plural".
                    _questData.Description = I2.Loc.ScriptLocalization.Get("Quests/Defeat Description Structure").
                        Replace("%{SHIP_AMOUNT}", _questData.Amount.ToString()).
                        Replace("%{SHIPS_SINGULAR_PLURAL}", I2.Loc.ScriptLocalization.Get("Quests/Ship_" + (_questData.Amount > 1 ? "plural" : "singular"))).
                        Replace("%{FACTION_TYPE_SINGULAR_PLURAL}", I2.Loc.ScriptLocalization.Get("Quests/Faction_" + _questData.FactionType + (_questData.Amount > 1 ? "_plural" : "_singular")));
                    break;
                case QuestType.Collect:
                    _questData.Description = I2.Loc.ScriptLocalization.Get("Quests/Collect Description Structure").
                        Replace("%{ITEM_AMOUNT}", _questData.Amount.ToString()).
                        Replace("%{ITEM_TYPE_SINGULAR_PLURAL}", I2.Loc.ScriptLocalization.Get("Resources/Item_" + _questData.ItemType + (_questData.Amount > 1 ? "_plural" : "_singular")));
                    break;
                case QuestType.Deliver:
                    _questData.Description = I2.Loc.ScriptLocalization.Get("Quests/Deliver Description Structure").
                        Replace("%{ITEM_AMOUNT}", _questData.Amount.ToString()).
                        Replace("%{ITEM_TYPE_SINGULAR_PLURAL}", I2.Loc.ScriptLocalization.Get("Resources/Item_" + _questData.ItemType + (_questData.Amount > 1 ? "_plural" : "_singular"))).
                        Replace("%{LOCATION_NAME}", GetGameplayNames.GetLocationName(_questData.LocationID));
                    break;
            }
            // For any quest type other than Kill, Collect or Deliver, Description is left as it
            // was. The result comes from QuestData.GetDescription, not from the string built
            // above.
            return _questData.GetDescription();
        }
        #endregion
    }
}
