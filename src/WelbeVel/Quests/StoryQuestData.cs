/*
 * Holds a story questline entry whose title comes from the story questline database by
 * StoryQuestID. It shows no progress bar, no claim button and no abandon button.
 */
using System;
using UnityEngine;
using WelbeVel.Utility;

namespace WelbeVel.Quests
{
    [Serializable]
    public class StoryQuestData : QuestData
    {
        public StoryQuestData()
        {
            
        }


        public override string GetDescription()
        {
            // For ReachLevel quests below the target level, the text shows the story quest's
            // Amount + 1. For example, Amount 10 at level 7 shows 11.
            if(QuestType == QuestType.ReachLevel && QuestManager.StoryQuest != null)
            {
                if (Account.Instance.Level < QuestManager.StoryQuest.Amount)
                    return I2.Loc.ScriptLocalization.Get("Quests/Reach Level").Replace("%{PLAYER_LEVEL}", (QuestManager.StoryQuest.Amount + 1).ToString());
                else
                    return Database.Instance.StoryQuestline.GetQuestTitle(StoryQuestID);
            }

            return Database.Instance.StoryQuestline.GetQuestTitle(StoryQuestID);
        }

        public override string GetLocationText()
        {
            return I2.Loc.ScriptLocalization.Get("Quests/GoToQuestLocation");
        }

        public override bool ShowProgressBar => false;

        public override bool ShowClaimButton => false;

        public override bool ShowAbandonQuestButton => false;
    }
}
