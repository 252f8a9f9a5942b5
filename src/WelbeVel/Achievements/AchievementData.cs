/*
 * Asset describing one achievement as an ordered array of per-level condition assets, indexed by
 * star level. Every getter clamps the requested level into the array, so callers can pass any star
 * value. An empty array yields null or an empty string instead of an index error.
 */
using UnityEngine;
using I2.Loc;

namespace WelbeVel.Achievements
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "AchievementData", menuName = "Warships/Achievement Data", order = 1)]
    public class AchievementData : ScriptableObject
    {
        #region Fields

        [SerializeField, TermsPopup]
        protected string _title;

        [SerializeField]
        protected string _achievementId;

        [SerializeField]
        private AchievementConditionData[] _achievementConditionData;

        /// <summary>
        /// True puts the asset in the random daily pool; false makes the manager add it to every
        /// daily set.
        /// </summary>
        public bool CanBeRandomized = true;

        #endregion

        #region Properties

        /// <summary>
        /// The stored value is a localization term, so the title is looked up on each read.
        /// </summary>
        public virtual string Title { get { return ScriptLocalization.Get(_title); } }

        public string AchievementId
        {
            get { return _achievementId; }
        }

        public AchievementConditionData[] AchievementConditionData
        {
            get { return _achievementConditionData; }
        }

        #endregion

        #region Functions

        /// <summary>
        /// With three levels, level 5 clamps to index 2 and level -1 to index 0; the three getters
        /// below clamp the same way.
        /// </summary>
        public AchievementConditionData GetAchievementCondition(int level)
        {
            return _achievementConditionData.Length == 0
                ? null
                : _achievementConditionData[Mathf.Clamp(level, 0, _achievementConditionData.Length - 1)];
        }

        public AchievementCondition GetNewAchievementCondition(int level)
        {
            return _achievementConditionData.Length == 0
                ? null
                : _achievementConditionData[Mathf.Clamp(level, 0, _achievementConditionData.Length - 1)].
                        GetNewAchievementCondition();
        }

        public WelbeVel.Quests.QuestReward[] GetRewards(int level)
        {
            return _achievementConditionData.Length == 0
                ? null
                : _achievementConditionData[Mathf.Clamp(level, 0, _achievementConditionData.Length - 1)].
                    Rewards;
        }

        public string GetDescription(int level)
        {
            return _achievementConditionData.Length == 0
                ? string.Empty
                : _achievementConditionData[Mathf.Clamp(level, 0, _achievementConditionData.Length - 1)].
                        Description;
        }
        #endregion
    }
}
