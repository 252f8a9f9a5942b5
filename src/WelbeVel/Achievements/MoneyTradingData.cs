/*
 * Level asset for earning money through trading: Amount fills {x} in the localized description,
 * and the factory creates a MoneyTradingCondition.
 */
using UnityEngine;
using I2.Loc;

namespace WelbeVel.Achievements
{
    [System.Serializable]
    public class MoneyTradingData : AchievementConditionData
    {
        #region Fields

        [Header("Money Trading")]
        public int Amount;

        #endregion

        #region Properties

        public override string Description
        {
            // With Amount 500, each {x} in the localized text becomes 500.
            get { return ScriptLocalization.Get("Achievements/Money from Trading").Replace("{x}", Amount.ToString()); }
        }

        #endregion

        #region Methods

        public override AchievementCondition GetNewAchievementCondition()
        {
            return new MoneyTradingCondition();
        }

        #endregion
    }
}
