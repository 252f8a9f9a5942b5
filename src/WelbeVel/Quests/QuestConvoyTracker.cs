using UnityEngine;
using WelbeVel;

namespace WelbeVel.Quests
{
  /// <summary>
  /// Keeps track of the execution for Convoy protection data
  /// This script is added during the battle map, this script is not part of the mission scene
  /// Keeps track of the amount of kills and fails and reports it back to the PlayerData
  /// </summary>
  public class QuestConvoyTracker : MonoBehaviour
  {
    protected SettlementQuestMissionData _settlementQuestMissionData;


    public void SetQuestMissionData(SettlementQuestMissionData questMissionData)
    {
      _settlementQuestMissionData = questMissionData;
    }

    protected virtual void OnEnable()
    {
      // Subscribed only while enabled, so a disabled tracker does not count completions.
      MissionEvents.OnMissionComplete += this.MissionEvents_OnMissionComplete;
    }
      
    protected virtual void OnDisable()
    {
      MissionEvents.OnMissionComplete -= this.MissionEvents_OnMissionComplete;
    }

    protected virtual void MissionEvents_OnMissionComplete()
    {
      // Each completed mission with this tracker alive uses up one convoy spawn, and the new count
      // is persisted at once.
      PlayerData.RemainingConvoySpawns--;
      SecurePlayerPrefs.SetInt("SettlementConvoyRemainingSpawns", PlayerData.RemainingConvoySpawns);

      EventManager.SaveAllyHealth();
    }
  }
}
