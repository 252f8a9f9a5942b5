/*
 * Level asset for building upgrades: Amount is the target and fills {x} in the localized
 * description, and the factory creates an UpgradeBuildingsCondition.
 */
using UnityEngine;
using I2.Loc;

namespace WelbeVel.Achievements
{
    [System.Serializable]
    public class UpgradeBuildingsData : AchievementConditionData
    {
        #region Fields

        [Header("Upgrade Buildings")]
        public int Amount;

        #endregion

        #region Properties

        public override string Description
        {
            // With Amount 4, each {x} in the localized text becomes 4.
            get { return ScriptLocalization.Get("Achievements/Upgrade Buildings").Replace("{x}", Amount.ToString()); }
        }

        #endregion

        #region Method

        public override AchievementCondition GetNewAchievementCondition()
        {
            return new UpgradeBuildingsCondition();
        }

        #endregion
    }
}
