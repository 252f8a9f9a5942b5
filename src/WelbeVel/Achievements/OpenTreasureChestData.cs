/*
 * Level asset for opening treasure chests, with a fixed or random target amount and chest
 * category; the factory creates an OpenTreasureChestCondition.
 */
using I2.Loc;
using UnityEngine;

namespace WelbeVel.Achievements
{
    [System.Serializable]
    public class OpenTreasureChestData : AchievementConditionData
    {
        #region Fields

        [Header("Open Treasure Chest")]
        public int Amount;

        [TreasureChestId]
        public ChestCategory Chest;

        [Header("Random")]
        public bool UseRandom;

        public int MinAmount;

        public ChestCategory[] ChestCategorys;

        #endregion

        #region Properties

        public override string Description
        {
            get { return ScriptLocalization.Get("Achievements/Find x Chests"); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// With UseRandom, MinAmount 1 and Amount 3 yield 1 or 2, because the int maximum is
        /// excluded; otherwise Amount.
        /// </summary>
        public int GetAmount()
        {
            if (UseRandom)
            {
                return Random.Range(MinAmount, Amount);
            }

            return Amount;
        }

        /// <summary>
        /// Returns the Id of a random category from ChestCategorys when UseRandom is set and the
        /// list is not empty, otherwise the fixed Chest's Id.
        /// </summary>
        public string GetChestName()
        {
            if (UseRandom && ChestCategorys.Length != 0)
            {
                return ChestCategorys[Mathf.Min(Random.Range(0, ChestCategorys.Length),
                    ChestCategorys.Length - 1)].Id;
            }

            return Chest.Id;
        }

        public override AchievementCondition GetNewAchievementCondition()
        {
            return new OpenTreasureChestCondition();
        }

        #endregion

        /// <summary>
        /// A category pairs its own Id with a list of chest names, both chosen through the
        /// TreasureChestId attribute.
        /// </summary>
        [System.Serializable]
        public class ChestCategory
        {
            #region Fields

            [TreasureChestId]
            public string Id;

            [TreasureChestId]
            public string[] ChestNames;

            #endregion
        }
    }
}
