/*
 * Level asset for destroying ships, with a fixed or random kill target; the factory creates a
 * KillCondition.
 */
using I2.Loc;
using UnityEngine;

namespace WelbeVel.Achievements
{
    [System.Serializable]
    public class KillAchievementData : AchievementConditionData
    {
        #region Fields

        [Header("Kill Achievement")]
        public bool UseRandomAmount;

        public int MaxKills;

        public int MinKills;

        #endregion

        #region Properties

        public override string Description
        {
            get { return ScriptLocalization.Get("Achievements/Destroy x ships"); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// MaxKills doubles as the fixed amount; with UseRandomAmount, MinKills 2 and MaxKills 5
        /// yield 2, 3 or 4.
        /// </summary>
        public int GetAmount()
        {
            if (UseRandomAmount)
            {
                return Random.Range(MinKills, MaxKills);
            }

            return MaxKills;
        }

        public override AchievementCondition GetNewAchievementCondition()
        {
            return new KillCondition();
        }

        #endregion
    }
}
