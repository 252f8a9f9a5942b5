/*
 * Connects map and mission events to the current settlement kill quest. Entering an enemy location
 * starts combat with that ship index, and a completed mission removes that ship from the quest.
 * The handlers are attached while the component is enabled and detached when it is disabled. If
 * the current settlement quest data is not kill quest data, both handlers log an error and stop.
 */
using UnityEngine;
using WelbeVel.Quests;

public class SettlementKillQuestBehaviour : MonoBehaviour {
    private void OnEnable()
    {
        MissionMap.MissionMapEvents.OnEnterSettlementMissionLocation += MissionMapEvents_OnEnterSettlementMissionLocation;
        EventManager.OnMissionComplete += EventManager_OnMissionComplete;
    }

    private void OnDisable()
    {
        MissionMap.MissionMapEvents.OnEnterSettlementMissionLocation -= MissionMapEvents_OnEnterSettlementMissionLocation;
        EventManager.OnMissionComplete -= EventManager_OnMissionComplete;
    }

    private void MissionMapEvents_OnEnterSettlementMissionLocation(int index)
    {
        Quest quest = QuestManager.GetCurrentSettlementQuestData();

        SettlementKillQuestData sKillQuest = quest.QuestData as SettlementKillQuestData;
        if(sKillQuest == null)
        {
            Debug.LogError("Current quest is not of type SettlementKillQuestData!");
            return;
        }

        // StartCombat stores this index, and CombatComplete later uses it to decide which ship to
        // remove.
        sKillQuest.StartCombat(index);

    }

    private void EventManager_OnMissionComplete()
    {
        Quest quest = QuestManager.GetCurrentSettlementQuestData();

        SettlementKillQuestData sKillQuest = quest.QuestData as SettlementKillQuestData;
        if (sKillQuest == null)
        {
            Debug.LogError("Current quest is not of type SettlementKillQuestData!");
            return;
        }

        // This relies on a StartCombat call from an earlier location entry to say which ship was
        // fought.
        sKillQuest.CombatComplete();
    }
}
