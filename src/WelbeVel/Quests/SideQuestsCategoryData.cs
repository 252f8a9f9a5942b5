/*
 * Category asset that claims only quests whose data is exactly MainStoryQuestData; QuestLogUI's
 * SideQuests count likewise uses QuestManager.MainQuest.
 */
using UnityEngine;
using WelbeVel.Quests;

namespace WelbeVel.Quests
{
	[System.Serializable]
	[CreateAssetMenu(fileName = "SideQuestsCategoryData", menuName = "Warships/Quests/SideQuestsCategoryData", order = 1)]
	public class SideQuestsCategoryData : QuestCategoryData
	{
		public override bool SupportType(QuestData quest)
		{
			if (quest == null)
			{
				return false;
			}

			return quest.GetType() == typeof(MainStoryQuestData);
		}
	}
}
