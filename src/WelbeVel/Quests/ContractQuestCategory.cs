/*
 * Category asset that claims only quests whose data type is exactly QuestData, leaving every
 * derived data type to other categories; null is rejected.
 */
using UnityEngine;
using WelbeVel.Quests;

namespace WelbeVel.Quests
{
	[System.Serializable]
	[CreateAssetMenu(fileName = "ContractQuestCategory", menuName = "Warships/Quests/ContractQuestCategory", order = 1)]
	public class ContractQuestCategory : QuestCategoryData
	{
		public override bool SupportType(QuestData quest)
		{
			if (quest == null)
			{
				return false;
			}

			return quest.GetType() == typeof(QuestData);
		}
	}
}
