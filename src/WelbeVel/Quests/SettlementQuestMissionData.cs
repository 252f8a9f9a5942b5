/*
 * Holds the saved runtime state shared by all settlement quests. It stores the Resources path of
 * its quest asset and loads that asset on first use. Map-entry events are forwarded to the asset's
 * hooks with this object as the argument. ClaimQuest grants the asset's rewards before running the
 * base claim.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using WelbeVel.UI;
using WelbeVel.Utility;

namespace WelbeVel.Quests
{
    [Serializable]
    public class SettlementQuestMissionData : QuestData
    {
        [NonSerialized, XmlIgnore]
        private SettlementQuestData _settlementQuestData;
        /// <summary>
        /// The path passed to Resources.Load; only the path is saved, not the asset reference.
        /// </summary>
        public string SettlementQuestDataPath;
        public FactionType FactionOwner;
        public LocationID QuestOwner;
        /// <summary>
        /// Subclasses set this flag to mark the quest as done and ready to claim.
        /// </summary>
        public bool QuestIsComplete = false;


        [XmlIgnore]
        public SettlementQuestData SettlementQuestData {
            get {
                // The asset is cached once it loads. If the load returns null, every later access
                // tries again.
                if(_settlementQuestData == null)
                {
                    _settlementQuestData = Resources.Load<SettlementQuestData>(SettlementQuestDataPath);
                }
                return _settlementQuestData;
            }
        }

        public override bool ShowInActiveQuest => false;

        public override bool IsQuestIsComplete(LocationID location = LocationID.None)
        {
            return QuestIsComplete;
        }

        public override string GetDescription()
        {
            return SettlementQuestData.ObjectiveDescription;
        }


        public override bool ShowProgressBar => true;


        public override bool ShowClaimButton => true;

        public override void AbandonQuest()
        {
           
        }

        public override void EnterMissionMap()
        {
            // Unity's object bool check skips the hook when the asset is missing or destroyed.
            if (SettlementQuestData)
            {
                SettlementQuestData.EnterMissionMap(this);
            }
        }

        public override void EnterBattleMap()
        {
            if (SettlementQuestData)
            {
                SettlementQuestData.EnterBattleMap(this);
            }
        }

        public override void EnterHubMap()
        {
            if (SettlementQuestData)
            {
                SettlementQuestData.EnterHubMap(this);
            }
        }

        public override void OnQuestTasksComplete()
        {

        }

        public override bool ClaimQuest(Vector3 UILocation, LocationID location = LocationID.None)
        {
           
            if (SettlementQuestData != null)
            {
                // The base claim runs in the callback after the rewards are handled, but this
                // method returns true without waiting for it.
                QuestRewardHelper.ClaimRewards(SettlementQuestData.RewardItems, UILocation, () => { base.ClaimQuest(UILocation, location); });
            }
            else
            {
                base.ClaimQuest(UILocation, location);
            }
            return true;
        }
    }
}
