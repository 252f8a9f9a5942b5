/*
 * Defines the asset for a quest to defeat ships at enemy locations taken from a prefab.
 * LoadMission gives the mission data one ship id per location and sets Amount and the enemy
 * faction. It then builds the runtime pieces: a SettlementKillQuestBehaviour object that routes
 * combat events, enemy ship stats, and an instance of the location group. EnterMissionMap rebuilds
 * these non-serialized pieces after a reload, unless no ships remain. EnterBattleMap only
 * recreates the behaviour object, so the mission-complete event still reaches the data.
 */
using UnityEngine;
using WelbeVel.Utility;

namespace WelbeVel.Quests
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "Settlement Kill Quest Data", menuName = "Warships/Settlement Kill Quest Data", order = 1)]
    public class SettlementKillQuest : SettlementQuestData
    {
        [Header("Kill Quest Data")]
        public MissionMap.SettlementMissionLocationGroup EnemyLocationsPrefab;
        
        public FactionType EnemyFaction;
        /// <summary>
        /// Hard enemies are generated 5 levels above the player.
        /// </summary>
        public bool HardEnemy = false;

       
        public override SettlementQuestMissionData CreateNewMissionSaveData()
        {
            SettlementKillQuestData data = new SettlementKillQuestData();

            return data;
        }

        public override void LoadMission(SettlementQuestMissionData data)
        {
            SettlementKillQuestData questData = data as SettlementKillQuestData;

            // Ids run from 0 to amount - 1; for example, 3 locations give [0, 1, 2], which match
            // the EnemyShipData indices.
            int amount = EnemyLocationsPrefab.Amount;
            for (int i = 0; i < amount; i++)
            {
                questData.ShipsIds.Add(i);
            }
            questData.FactionType = EnemyFaction;
            questData.Amount = (uint)amount;

            questData.QuestBehaviourInstance = new GameObject("SettlementKillQuest Behaviour", typeof(SettlementKillQuestBehaviour));
            questData.GenerateEnemyShipData(HardEnemy);
            // The location group is instantiated at the origin, and the remaining ship ids are
            // passed to it.
            questData.EnemyLocations = Instantiate(EnemyLocationsPrefab, Vector3.zero, Quaternion.identity).GetComponent<MissionMap.SettlementMissionLocationGroup>();
            questData.EnemyLocations.DisableLocations(questData.ShipsIds);          
        }

        public override void EnterMissionMap(SettlementQuestMissionData data)
        {
            SettlementKillQuestData questData = data as SettlementKillQuestData;
            // When every ship is defeated, no behaviour, stats or locations are created.
            if (questData.ShipsIds.Count <= 0)
                return;

            questData.QuestBehaviourInstance = new GameObject("SettlementKillQuest Behaviour", typeof(SettlementKillQuestBehaviour));
            questData.GenerateEnemyShipData(HardEnemy);
            questData.EnemyLocations = Instantiate(EnemyLocationsPrefab, Vector3.zero, Quaternion.identity).GetComponent<MissionMap.SettlementMissionLocationGroup>();
            questData.EnemyLocations.DisableLocations(questData.ShipsIds);      
        }

        public override void EnterBattleMap(SettlementQuestMissionData data)
        {
            SettlementKillQuestData questData = data as SettlementKillQuestData;

            questData.QuestBehaviourInstance = new GameObject("SettlementKillQuest Behaviour", typeof(SettlementKillQuestBehaviour));

        }
    }
}
