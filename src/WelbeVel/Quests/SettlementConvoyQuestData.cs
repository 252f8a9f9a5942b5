/*
 * Holds the runtime state of a convoy quest and reads settings from the convoy asset through
 * SettlementQuestData. Completion follows the shared PlayerData.ConvoyQuestComplete flag. Before
 * completion the required location is the delivery point; after it, the stored LocationID.
 * OnQuestTasksComplete sets the flag, saves it to prefs and points LocationID back at QuestOwner.
 * That sends the player back to claim the reward.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using WelbeVel.UI;
using WelbeVel.Utility;

namespace WelbeVel.Quests
{
    [Serializable]
    public class SettlementConvoyQuestData : SettlementQuestMissionData
    {
        [NonSerialized,XmlIgnore]
        public DialogueData ConvoyCompleteDialogue;
        
        [XmlIgnore]
        protected LocationID[] _locationID = null;
        

        public SettlementConvoyQuestData()
        {
            
        }

        /// <summary>
        /// Requires the loaded quest asset to be a SettlementConvoyQuest; the icon is the enemy
        /// faction's.
        /// </summary>
        public override Sprite ObjectiveIcon => Database.Instance.GetFaction((SettlementQuestData as SettlementConvoyQuest).EnemyFaction).Icon;

        public override bool ShowProgressBar => false;

        public override bool ShowInActiveQuest => false;

        public override string GetDescription()
        {
            if (QuestIsComplete)
                return I2.Loc.ScriptLocalization.Get("Quests/Claim reward");

            SettlementConvoyQuest convoy = SettlementQuestData as SettlementConvoyQuest;
            return I2.Loc.ScriptLocalization.Get("Quests/Convoy Description Structure").Replace("%{LOCATION_NAME}", GetGameplayNames.GetLocationName(convoy.DeliveryLocation));
        }

        public override bool IsQuestIsComplete(LocationID location = LocationID.None)
        {
            return PlayerData.ConvoyQuestComplete;
        }

        public override LocationID[] GetRequiredLocations()
        {
            // One single-element array is reused, so each call returns the same array instance
            // with its element overwritten.
            if (_locationID == null)
            {
                _locationID = new LocationID[1] { LocationID };
            }

            if (PlayerData.ConvoyQuestComplete)
            {
                _locationID[0] = LocationID;
            }
            else
            {
                _locationID[0] = (SettlementQuestData as SettlementConvoyQuest).DeliveryLocation;
            }
            return _locationID;
        }

        public override void AbandonQuest()
        {
            // Only PlayerData is reset here; the SecurePlayerPrefs values are left as written.
            PlayerData.ConvoyQuestComplete = false;
            PlayerData.ConvoyHealthModifier = 1;
            PlayerData.CurrentAlly = null;
            PlayerData.RemainingConvoySpawns = 0;
            MissionMap.MissionMapEvents.AbandonConvoyQuest();
        }

        public override void OnQuestTasksComplete()
        {
            PlayerData.CurrentAlly = null;
            // After this, GetRequiredLocations points at the quest owner instead of the delivery
            // location.
            LocationID = QuestOwner;
            PlayerData.ConvoyQuestComplete = true;
            SecurePlayerPrefs.SetInt("SettlementConvoyComplete", 1);
            DialogueText.ShowDialogue(ConvoyCompleteDialogue);
        }
    }
}
