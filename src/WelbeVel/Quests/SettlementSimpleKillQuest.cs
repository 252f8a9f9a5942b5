/*
 * A quest asset asks the player to defeat a set number of ships from one faction. LoadMission
 * copies the faction and amount into the mission save data. EnterBattleMap creates a GameObject
 * carrying a QuestKillTracker and hands it that data, so each kill of a matching faction ship
 * increments its CurrentAmount.
 */
using UnityEngine;
using I2.Loc;

namespace WelbeVel.Quests
{
  [System.Serializable]
  [CreateAssetMenu(fileName = "Settlement Simple Kill Quest Data", menuName = "Warships/Settlement Simple Kill Quest Data", order = 1)]
  public class SettlementSimpleKillQuest : SettlementQuestData
  {
    [Header("Kill Simple Quest Data")]
    public bool UseCustomDescription;
    public FactionType EnemyFaction;

    [Space]
    public uint Amount = 3;

    #region implemented abstract members of SettlementQuestData

    public override string ObjectiveDescription
    {
      get
      {
        if (UseCustomDescription == true)
        {
          return ScriptLocalization.Get(_objectiveDescription);
        }
        else
        {
          // The template placeholders are filled with the amount and with singular or plural keys.
          // For example, Amount 1 uses "Quests/Ship_singular" and
          // "Quests/Faction_{EnemyFaction}_singular", while any amount above 1 uses the plural
          // keys.
          return ScriptLocalization.Get("Quests/Defeat Description Structure")
            .Replace("%{SHIP_AMOUNT}", Amount.ToString())
            .Replace("%{SHIPS_SINGULAR_PLURAL}", ScriptLocalization.Get("Quests/Ship_" + (Amount > 1 ? "plural" : "singular")))
            .Replace("%{FACTION_TYPE_SINGULAR_PLURAL}", ScriptLocalization.Get("Quests/Faction_" + EnemyFaction.ToString() + (Amount > 1 ? "_plural" : "_singular")));
        }
      }
    }

    public override SettlementQuestMissionData CreateNewMissionSaveData()
    {
      return new SettlementSimpleKillQuestData();
    }

    public override void LoadMission(SettlementQuestMissionData data)
    {
      data.FactionType = EnemyFaction;
      data.Amount = Amount;
    }

    public override void EnterBattleMap(SettlementQuestMissionData data)
    {
      GameObject go = new GameObject(this.GetType().Name, typeof(QuestKillTracker));
      go.GetComponent<QuestKillTracker>().SetQuestMissionData(data);
    }

    #endregion
  }
}
