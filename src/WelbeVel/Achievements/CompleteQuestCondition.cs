/*
 * Counts claimed quests toward the authored Amount of the current star. The handler subscribed in
 * OnEnable adds one for every claim that QuestManager reports, whatever the quest, and then calls
 * UpdateCondition.
 */
namespace WelbeVel.Achievements
{
	using UnityEngine;
	using WelbeVel.Quests;
	using System;
	using System.Runtime.Serialization;

	[System.Serializable]
	[DataContract]
	public class CompleteQuestCondition : AchievementCondition
	{
		public CompleteQuestCondition()
		{
		}

		/// <summary>
		/// Returns 0 when the star's data is not CompleteQuestData.
		/// </summary>
		public override int MaxAmount {
			get {
				AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
				CompleteQuestData completeQuestData = data as CompleteQuestData;
				if(completeQuestData != null)
					return completeQuestData.Amount;

				return 0;
			}
		}


		public override void OnEnable()
		{
			base.OnEnable();
			
			QuestManager.OnQuestClaimed += EventManager_OnQuestClaimed;

		}

		public override void OnDisable()
		{
			base.OnDisable();
			
			QuestManager.OnQuestClaimed -= EventManager_OnQuestClaimed;

		}

		protected virtual void EventManager_OnQuestClaimed(QuestData questData)
		{
			currentAmount++;
			UpdateCondition();
		}

	}
}
