/*
 * Level asset for collecting upgrade cards: Amount fills {x} in the localized description, and the
 * factory creates a CollectUpgradeCardsCondition.
 */
using UnityEngine;
using I2.Loc;

namespace WelbeVel.Achievements
{
    [System.Serializable]
    public class CollectUpgradeCardsData : AchievementConditionData
    {
        #region Fields

        [Header("Collect Upgrade Cards Data")]
        public int Amount;

        #endregion

        #region Properties

        public override string Description
        {
            // With Amount 10, each {x} in the localized text becomes 10.
            get { return ScriptLocalization.Get("Achievements/Collect Upgrade Cards").Replace("{x}", Amount.ToString()); }
        }

        #endregion

        #region Methods

        public override AchievementCondition GetNewAchievementCondition()
        {
            return new CollectUpgradeCardsCondition();
        }

        #endregion
    }
}
