/*
 * Level asset for daily spins with a fixed or random target amount; the factory creates a
 * DailySpinCondition.
 */
using I2.Loc;
using UnityEngine;

namespace WelbeVel.Achievements
{
    [System.Serializable]
    public class DailySpinData : AchievementConditionData
    {
        #region Fields

        [Header("Daily Spin Data")]
        public bool UseRandomAmount;

        public int Amount;

        public int MinAmount;

        #endregion

        #region Properties

        public override string Description
        {
            get { return ScriptLocalization.Get("Achievements/Daily Spin x times"); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// With UseRandomAmount, MinAmount 1 and Amount 4 yield 1, 2 or 3, because the int maximum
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
            return new DailySpinCondition();
        }

        #endregion
    }
}
