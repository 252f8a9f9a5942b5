/*
 * Defines the abstract asset base for settlement quests: localized title and description terms,
 * rewards, dialogues and a rank. Subclasses override CreateNewMissionSaveData to choose the
 * runtime data type. They also override the LoadMission and Enter* hooks, which
 * SettlementQuestMissionData calls with itself as the argument. The base hooks do nothing.
 */
using System;
using UnityEngine;

namespace WelbeVel.Quests
{
    public abstract class SettlementQuestData : ScriptableObject
    {

        [Header("Quest info")]
        [SerializeField, I2.Loc.TermsPopup]
        protected string _title;
        [SerializeField, I2.Loc.TermsPopup]
        protected string _objectiveDescription;
        /// <summary>
        /// Keeps rewards that were saved under the field name RewardItem.
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAsAttribute("RewardItem")]
        public QuestReward[] RewardItems;

        [Header("Dialogue")]
        public DialogueData StartDialogue;
        public DialogueData ClaimDialogue;

        [SerializeField]
        protected int _questNumber = 1;

        [Space]
        public RankType RankType = RankType.Neutral;

        /// <summary>
        /// Example: quest number 3 gives "3." followed by the localized title.
        /// </summary>
        public virtual string Title => _questNumber + "." + I2.Loc.ScriptLocalization.Get(_title);

        public virtual string ObjectiveDescription => I2.Loc.ScriptLocalization.Get(_objectiveDescription);

        public virtual int QuestNumber => _questNumber;

        public float GetRankAffinity()
        {
            // The enum value is divided by the number of names. For example, with 5 names, a rank
            // whose value is 2 gives 0.4.
            return ((float)RankType / (float)Enum.GetNames(typeof(RankType)).Length);
        }

        public virtual SettlementQuestMissionData CreateNewMissionSaveData()
        {
            return new SettlementQuestMissionData();
        }

        public virtual void LoadMission(SettlementQuestMissionData data)
        {

        }

        public virtual void EnterMissionMap(SettlementQuestMissionData data)
        {

        }

        public virtual void EnterBattleMap(SettlementQuestMissionData data)
        {

        }

        public virtual void EnterHubMap(SettlementQuestMissionData data)
        {

        }
    }
}
