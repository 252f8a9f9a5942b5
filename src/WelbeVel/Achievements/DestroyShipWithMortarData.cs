/*
 * Level asset for destroying ships with a mortar, with a fixed or random target amount; the
 * factory creates a DestroyShipWithMortarCondition.
 */
using I2.Loc;
using UnityEngine;

namespace WelbeVel.Achievements
{
    [System.Serializable]
    public class DestroyShipWithMortarData : AchievementConditionData
    {
        #region Fields

        [Header("Destroy Ship With Mortar")]
        public bool UseRandomAmount;

        public int Amount;

        public int MinAmount;

        #endregion

        #region Properties

        public override string Description
        {
            get { return ScriptLocalization.Get("Achievements/Destroy Ship Mortar"); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// With UseRandomAmount, MinAmount 2 and Amount 5 yield 2, 3 or 4, because the int maximum
        /// is excluded; otherwise Amount.
        /// </summary>
        public int GetAmount()
        {
            if (UseRandomAmount)
            {
                return Random.Range(MinAmount, Amount);
            }

            return Amount;
        }

        public override AchievementCondition GetNewAchievementCondition()
        {
            return new DestroyShipWithMortarCondition();
        }

        #endregion
    }
}
