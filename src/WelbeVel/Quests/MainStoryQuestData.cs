/*
 * Main-story quest: for ReachLevel quests the description shows either the level still needed or a
 * prompt for the next main quest, and otherwise it shows the questline title. It has fixed
 * location text and cannot be abandoned.
 */
using System;
using I2.Loc;
using UnityEngine;

namespace WelbeVel.Quests
{
    [Serializable]
    public class MainStoryQuestData : QuestData
    {
        public override string GetDescription()
        {
            // The index check sends a finished questline to the title branch instead of indexing
            // past the array.
            if (QuestType == QuestType.ReachLevel && QuestManager.MainQuest != null && Account.Instance.CurrentMainQuestIndex < Database.Instance.MainQuestline.MainQuestLineProperties.Length)
            {
                var currentQuest = Database.Instance.MainQuestline.MainQuestLineProperties[Account.Instance.CurrentMainQuestIndex];
                if (Account.Instance.Level < currentQuest.LevelRequired)
                {
                    return ScriptLocalization.Get("Quests/Reach Level").Replace("%{PLAYER_LEVEL}", currentQuest.LevelRequired.ToString());
                }
                else
                {
                    return ScriptLocalization.Get("Quests/Next Main Quest");
                }
            }

            return Database.Instance.MainQuestline.GetQuestTitle(MainQuestID);
        }

        public override string GetLocationText()
        {
            return ScriptLocalization.Get("Quests/GoToQuestLocation");
        }

        public override bool ShowAbandonQuestButton
        {
            get
            {
                return false;
            }
        }
    }
}
