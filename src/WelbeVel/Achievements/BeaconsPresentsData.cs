/*
 * Level asset for beacon-present achievements: Amount fills the {x} placeholder of the localized
 * description, and the factory returns a BeaconsPresentsCondition.
 */
using UnityEngine;
using I2.Loc;

namespace WelbeVel.Achievements
{
    [System.Serializable]
    public class BeaconsPresentsData : AchievementConditionData
    {
        #region Fields

        [Header("Beacons Presents")]
        public int Amount;

        #endregion

        #region Properties

        public override string Description
        {
            // With Amount 3, each {x} in the localized text becomes 3.
            get { return ScriptLocalization.Get("Achievements/Beacons presents").Replace("{x}", Amount.ToString()); }
        }

        #endregion

        #region Methods

        public override AchievementCondition GetNewAchievementCondition()
        {
            return new BeaconsPresentsCondition();
        }

        #endregion
    }
}
