/*
 * Level asset for finishing quests: Amount fills {x} in the localized description, and the factory
 * creates a CompleteQuestCondition.
 */
using I2.Loc;
using UnityEngine;

namespace WelbeVel.Achievements
{
    [System.Serializable]
    public class CompleteQuestData : AchievementConditionData
    {
        #region Fields

        [Header("Complete Settlement Data")]
        public int Amount;

        #endregion

        #region Properties

        public override string Description
        {
            // With Amount 5, each {x} in the localized text becomes 5.
            get { return ScriptLocalization.Get("Achievements/Finish x quests").Replace("{x}", Amount.ToString()); }
        }

        #endregion

        #region Methods

        public override AchievementCondition GetNewAchievementCondition()
        {
            return new CompleteQuestCondition();
        }

        #endregion
    }
}
