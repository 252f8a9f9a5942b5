/*
 * Level asset for settlement quests, pairing a menu data asset with a target Amount that fills {x}
 * in the localized description; the factory creates a CompleteSettlementQuestsCondition.
 */
using WelbeVel.Hub;
using I2.Loc;
using UnityEngine;

namespace WelbeVel.Achievements
{
    [System.Serializable]
    public class CompleteSettlementQuestsData : AchievementConditionData
    {
        #region Fields

        [Header("Complete Quest Data")]
        public MenuBaseData MenuData;

        public int Amount;

        #endregion

        #region Properties

        public override string Description
        {
            get { return ScriptLocalization.Get("Achievements/Complete Whitebeard Story").Replace("{x}", Amount.ToString()); }
        }

        #endregion

        #region Methods

        public override AchievementCondition GetNewAchievementCondition()
        {
            return new CompleteSettlementQuestsCondition();
        }

        #endregion
    }
}
