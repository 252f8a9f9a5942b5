/*
 * Serializable quest record holding targets, progress and rewards, with virtual hooks that
 * subclasses override. The base hooks do nothing or return defaults, so a plain QuestData never
 * completes. ClaimQuest grants the experience and any faction affinity and saves the nations data
 * straight away.
 */
using System;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using WelbeVel.Hub;
using WelbeVel.Tools;

namespace WelbeVel.Quests
{
    [Serializable]
    public class QuestData : CloneBaseObject
    {
        public string Description;
        public QuestType QuestType;
        public MainQuestID MainQuestID;
        public StoryQuestID StoryQuestID;
        public uint Amount;
        public FactionType FactionType;
        public ItemType ItemType;
        public LocationID LocationID;
        public int QuestID;
        public InventoryType RewardInventory;
        public uint CurrentAmount;
        public uint Experience;
        public uint Reward;
        public ItemType RewardType;
        public bool Actived;
        public FactionReward[] FactionRewards;

        public virtual Sprite ObjectiveIcon { get { return null; } }
        public virtual bool ShowInActiveQuest { get { return true; } }
        public virtual string GetDescription()
        {
            return Description;
        }

        public virtual void UpdateQuest(LocationID location = LocationID.None) { }
        /// <summary>
        /// The base version never reports completion.
        /// </summary>
        public virtual bool IsQuestIsComplete(LocationID location = LocationID.None)
        {
            return false;
        }

        public virtual bool ShowProgressBar { get { return true; } }
        public virtual bool ShowClaimButton { get { return false; } }
        public virtual bool ShowAbandonQuestButton { get { return true; } }
        /// <summary>
        /// The base returns null, not an empty array.
        /// </summary>
        public virtual LocationID[] GetRequiredLocations()
        {
            return null;
        }

        public virtual void AbandonQuest()
        {

        }

        public virtual void OnQuestTasksComplete()
        {
        }

        public virtual void EnterMissionMap()
        {
        }

        public virtual void EnterBattleMap()
        {
        }

        public virtual void EnterHubMap()
        {
        }

        /// <summary>
        /// Uses the localized name of the settlement at LocationID, or an empty string when there
        /// is none.
        /// </summary>
        public virtual string GetLocationText()
        {
            ShopData shopData = Database.Instance.GetSettlement(LocationID);
            return shopData != null ? ScriptLocalization.Get(shopData.Name) : string.Empty;
        }

        /// <summary>
        /// Experience is cast from uint to int before granting. The base always returns true.
        /// </summary>
        public virtual bool ClaimQuest(Vector3 UILocation, LocationID location = LocationID.None)
        {
            Account.Instance.GainExperience((int)Experience);

            // A null FactionRewards skips both the affinity change and the save.
            if (FactionRewards != null)
            {
                NationsManager.AddAffinity(FactionRewards);
                NationsManager.Save();
            }

            return true;
        }
    }
}
