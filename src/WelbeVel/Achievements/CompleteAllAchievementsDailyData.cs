/*
 * Level asset for the daily finish-all objective; it carries type names to ignore and creates a
 * CompleteAllAchievementsDailyCondition.
 */
using I2.Loc;
using WelbeVel.Tools;

namespace WelbeVel.Achievements
{
    [System.Serializable]
    public class CompleteAllAchievementsDailyData : AchievementConditionData
    {
        #region Fields

        [TypePopup(typeof(AchievementCondition))]
        public string[] IgnoreType;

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
            return new CompleteAllAchievementsDailyCondition();
        }

        #endregion
    }
}
