/*
 * Level asset for collecting resources; GenerateType picks a fixed, random or level-based target
 * amount, and the factory creates a CollectingResourcesCondition.
 */
using I2.Loc;
using UnityEngine;

namespace WelbeVel.Achievements
{
    [System.Serializable]
    public class CollectingResourcesData : AchievementConditionData
    {
        #region Fields

        [Header("Collecting Resources Data")]
        public GenerateType GenerateType;

        public int Amount;

        public int MinAmount;

        public int XpMultiply;

        #endregion

        #region Properties

        public override string Description
        {
            get { return ScriptLocalization.Get("Achievements/Collecting x Resources"); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// None returns Amount and Random draws MinAmount to Amount minus one. XpLevel multiplies
        /// XpMultiply by the player's level plus one and clamps it, so XpMultiply 50 at level 1
        /// gives 100 within MinAmount..Amount. Any other value falls through to Amount.
        /// </summary>
        public int GetAmount()
        {
            switch (GenerateType)
            {
                case GenerateType.None:
                    return Amount;
                case GenerateType.Random:
                    return Random.Range(MinAmount, Amount);
                case GenerateType.XpLevel:
                    return Mathf.Clamp(XpMultiply * (Account.Instance.Level + 1), MinAmount, Amount);
            }

            return Amount;
        }

        public override AchievementCondition GetNewAchievementCondition()
        {
            return new CollectingResourcesCondition();
        }

        #endregion
    }
}
