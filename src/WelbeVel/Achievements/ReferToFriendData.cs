/*
 * Level asset for referring friends: Amount fills {x} in the localized description, and the
 * factory creates a ReferToFriendCondition.
 */
using UnityEngine;
using I2.Loc;

namespace WelbeVel.Achievements
{
    [System.Serializable]
    public class ReferToFriendData : AchievementConditionData
    {
        #region Fields

        [Header("Refer To Friend")]
        public int Amount;

        #endregion

        #region Properties

        public override string Description
        {
            // With Amount 1, each {x} in the localized text becomes 1.
            get { return ScriptLocalization.Get("Achievements/Refer to a Friend").Replace("{x}", Amount.ToString()); }
        }

        #endregion

        #region Methods

        public override AchievementCondition GetNewAchievementCondition()
        {
            return new ReferToFriendCondition();
        }

        #endregion
    }
}
