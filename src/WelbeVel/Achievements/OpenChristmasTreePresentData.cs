/*
 * Level asset for opening tree presents: Amount fills {x} in the localized description, and the
 * factory creates an OpenChristmasTreePresentCondition.
 */
using UnityEngine;
using I2.Loc;

namespace WelbeVel.Achievements
{
    [System.Serializable]
    public class OpenChristmasTreePresentData : AchievementConditionData
    {
        #region Fields

        [Header("Open Christmas Tree Present")]
        public int Amount;

        #endregion

        #region Properties

        public override string Description
        {
            // With Amount 2, each {x} in the localized text becomes 2.
            get { return ScriptLocalization.Get("Achievements/Open Christmas Tree Present").Replace("{x}", Amount.ToString()); }
        }

        #endregion

        #region Methods

        public override AchievementCondition GetNewAchievementCondition()
        {
            return new OpenChristmasTreePresentCondition();
        }

        #endregion
    }
}
