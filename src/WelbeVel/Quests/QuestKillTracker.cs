using UnityEngine;
using WelbeVel;
using I2.Loc;

namespace WelbeVel.Quests
{
  /// <summary>
  /// Keeps track of the execution for a kill quest
  /// This script is added during the battle map, this script is not part of the mission scene
  /// Keeps track of the amount of kills and fails and reports it back to the PlayerData
  /// </summary>
  public class QuestKillTracker : MonoBehaviour
  {
    protected SettlementQuestMissionData _settlementQuestMissionData;

    public void SetQuestMissionData(SettlementQuestMissionData questMissionData)
    {
      _settlementQuestMissionData = questMissionData;
    }

    protected virtual void OnEnable()
    {
      EventManager.OnEnemyKilled += this.EventManager_OnEnemyKilled;
    }

    protected virtual void OnDisable()
    {
      EventManager.OnEnemyKilled -= this.EventManager_OnEnemyKilled;
    }

    protected virtual void EventManager_OnEnemyKilled(Transform trans)
    {
      // Kills before SetQuestMissionData runs, or with a destroyed transform, are ignored.
      if(trans != null && _settlementQuestMissionData != null)
      {
        // Only ships with a CharacterShip component are counted; other killed objects are skipped.
        var shipCharacter = trans.GetComponent<CharacterShip>();
        if(shipCharacter != null)
        {
          if(shipCharacter.Faction == _settlementQuestMissionData.FactionType)
          {
            // Counts upward without stopping at Amount; the quest data decides when the target is
            // reached.
            _settlementQuestMissionData.CurrentAmount++;
          }
        }
      }
    }
  }
}
