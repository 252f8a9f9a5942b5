/*
 * Holds the runtime state of a kill quest. ShipsIds holds the ship indices not yet defeated.
 * StartCombat records which index is being fought, and CombatComplete removes it. UpdateQuest
 * derives CurrentAmount as Amount minus the ships remaining. The quest is complete, and a required
 * location exists, only when the list is empty, and completion is reported only at QuestOwner. The
 * location group, behaviour object and enemy stats are NonSerialized, and the quest asset rebuilds
 * them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Utility;
using XmlIgnore = System.Xml.Serialization.XmlIgnoreAttribute;

namespace WelbeVel.Quests
{
    [Serializable]
    public class SettlementKillQuestData : SettlementQuestMissionData
    {
        [NonSerialized, XmlIgnore]
        public GameObject QuestBehaviourInstance;
        [NonSerialized, XmlIgnore]
        public MissionMap.SettlementMissionLocationGroup EnemyLocations;
        [NonSerialized, XmlIgnore]
        public MissionMap.EnemyShipData[] EnemyShipData;
        /// <summary>
        /// Holds the ship index between StartCombat and the CombatComplete that follows.
        /// </summary>
        private int currentEnemyIndex;
        [NonSerialized, XmlIgnore]
        protected LocationID[] _requiredLocations = null;


        public List<int> ShipsIds = new List<int>();

        public SettlementKillQuestData()
        {
        }

        public override Sprite ObjectiveIcon => Database.Instance.GetFaction(FactionType).Icon;

        public override bool ShowProgressBar => true;


        public override bool IsQuestIsComplete(LocationID location = LocationID.None)
        {
            if(location == QuestOwner)
                return ShipsIds.Count == 0;

            return false;
        }

        public override void UpdateQuest(LocationID location = LocationID.None)
        {
            // Example: Amount 4 with 1 ship left gives 3.
            CurrentAmount = Amount - ( uint)ShipsIds.Count;
        }


        public override string GetDescription()
        {
            // The text counts the ships still remaining, so it drops as ships are defeated.
            return I2.Loc.ScriptLocalization.Get("Quests/Defeat Description Structure").Replace("%{SHIP_AMOUNT}", ShipsIds.Count.ToString()).
                Replace("%{SHIPS_SINGULAR_PLURAL}", I2.Loc.ScriptLocalization.Get("Quests/Ship_" + (ShipsIds.Count > 1 ? "plural" : "singular"))).
                Replace("%{FACTION_TYPE_SINGULAR_PLURAL}", I2.Loc.ScriptLocalization.Get("Quests/Faction_" + FactionType.ToString() + (ShipsIds.Count > 1 ? "_plural" : "_singular")));
        }

        public override void AbandonQuest()
        {
            if(QuestBehaviourInstance != null)
            {
                QuestBehaviourInstance.SetActive(false);
            }

            if(EnemyLocations != null)
            {
                // An empty id list is passed to the location group once the quest is abandoned.
                EnemyLocations.DisableLocations(new List<int>());
            }
        }

        public override LocationID[] GetRequiredLocations()
        {
            if (_requiredLocations == null)
            {
                _requiredLocations = new LocationID[1];
            }

            if(ShipsIds.Count == 0)
            {
                _requiredLocations[0] = LocationID;
                return _requiredLocations;
            }

            return null;
        }

        public void StartCombat(int shipIndex)
        {
            currentEnemyIndex = shipIndex;
            // shipIndex indexes EnemyShipData, so it must be below Amount.
            PlayerData.CurrentEnemy = EnemyShipData[shipIndex];
            MissionMap.MissionMapEvents.StartCombatData(EnemyShipData[shipIndex]);
        }

        public void GenerateEnemyShipData(bool hardEnemy)
        {
            // Existing stats are kept when the size already matches, so calling this again does
            // not reroll the enemies.
            if (EnemyShipData != null && EnemyShipData.Length == Amount)
                return;

            EnemyShipData = new MissionMap.EnemyShipData[Amount];
            for (int i = 0; i < EnemyShipData.Length; i++)
            {
                EnemyShipData[i] = new MissionMap.EnemyShipData(Account.Instance.Level + (hardEnemy ? 5 : 0), FactionType, false); 
            }
        }

        public void CombatComplete()
        {
            int index = -1;
            // -1 means the fought ship was already removed, for example if a mission-complete
            // event arrives twice.
            index = ShipsIds.FindIndex(x => x == currentEnemyIndex);
            if (index == -1)
            {
                Debug.LogError("Enemy ship index not found!");
                return;
            }
            ShipsIds.RemoveAt(index);
        }
    }
}
