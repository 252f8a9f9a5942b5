/*
 * Level asset for an achievement tied to other achievements; it carries a list of achievement
 * assets and creates a CompleteAchievementsCondition.
 */
using UnityEngine;
using I2.Loc;

namespace WelbeVel.Achievements
{
    [System.Serializable]
    public class CompleteAchievementsData : AchievementConditionData
    {
        #region Fields

        [Header("Complete Achievements Data")]
        public AchievementData[] Achievements;

        #endregion

        #region Properties

        public override string Description
        {
            get { return ScriptLocalization.Get("Achievements/Finish all the objectives"); }
        }

        #endregion

        #region Methods

        public override AchievementCondition GetNewAchievementCondition()
        {
            return new CompleteAchievementsCondition();
        }

        #endregion
    }
}
