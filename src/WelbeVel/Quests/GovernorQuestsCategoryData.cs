/*
 * Category asset that claims quests whose data is SettlementQuestMissionData or any subclass of
 * it. Unlike the exact-type checks of the other categories, derived types match here; null is
 * rejected.
 */
using UnityEngine;
using WelbeVel.Quests;

namespace WelbeVel.Quests
{
	[System.Serializable]
	[CreateAssetMenu(fileName = "GovernorQuestsCategoryData", menuName = "Warships/Quests/GovernorQuestsCategoryData", order = 1)]
	public class GovernorQuestsCategoryData : QuestCategoryData
	{
		public override bool SupportType(QuestData quest)
		{
			if (quest == null)
			{
				return false;
			}

			System.Type type = typeof(SettlementQuestMissionData);

			return type == quest.GetType() || quest.GetType().IsSubclassOf(type);
		}
	}
}
