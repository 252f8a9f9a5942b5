/*
 * Category asset that claims only quests whose data is exactly StoryQuestData, not subclasses;
 * QuestLogUI's MainQuests count likewise uses QuestManager.StoryQuest.
 */
using UnityEngine;
using WelbeVel.Quests;

namespace WelbeVel.Quests
{
	[System.Serializable]
	[CreateAssetMenu(fileName = "MainQuestsCategoryData", menuName = "Warships/Quests/MainQuestsCategoryData", order = 1)]
	public class MainQuestsCategoryData : QuestCategoryData
	{
		public override bool SupportType(QuestData quest)
		{
			if (quest == null)
			{
				return false;
			}

			return quest.GetType() == typeof(StoryQuestData); 
		}
	}
}
