/*
 * Base asset for one level of an achievement, holding that level's rewards and a localized
 * description, with a factory that creates the matching runtime condition.
 */
using UnityEngine;

namespace WelbeVel.Achievements
{
    [System.Serializable]
    public abstract class AchievementConditionData : ScriptableObject
    {
        #region Properties

        public WelbeVel.Quests.QuestReward[] Rewards;

        public abstract string Description { get; }

        #endregion

        #region Methods

        public abstract AchievementCondition GetNewAchievementCondition();

        #endregion
    }
}
