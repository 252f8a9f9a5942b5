/*
 * Level asset for buying ships: Amount fills {x} in the localized description, and the factory
 * creates a BuyShipCondition.
 */
using UnityEngine;
using I2.Loc;

namespace WelbeVel.Achievements
{
    [System.Serializable]
    public class BuyShipData : AchievementConditionData
    {
        #region Fields

        [Header("Buy Ship Data")]
        public int Amount;

        #endregion

        #region Properties

        public override string Description
        {
            get { return ScriptLocalization.Get("Achievements/Buy a Ship").Replace("{x}", Amount.ToString()); }
        }

        #endregion

        #region Methods

        public override AchievementCondition GetNewAchievementCondition()
        {
            return new BuyShipCondition();
        }

        #endregion
    }
}
