/*
 * Tracks settlement quest progress by reading it from the settlement quest tabs instead of
 * counting events. OnEnable, and every claim of a Custom quest, recompute CurrentAmount through
 * GetSettlementQuestsCount using the MenuData of the star's data. The value therefore follows the
 * tabs' loaded state rather than the claims seen while enabled.
 */
namespace WelbeVel.Achievements
{
	using System;
	using System.Runtime.Serialization;
	using UnityEngine;
	using WelbeVel.Hub;
	using WelbeVel.Quests;

	[System.Serializable]
	[DataContract]
	public class CompleteSettlementQuestsCondition : AchievementCondition
	{
		public CompleteSettlementQuestsCondition()
		{
		}

		public override bool ResetClaimAmount
		{
			get
			{
				//always reset the claim amount
				return true;
			}
		}

		public override int MaxAmount {
			get {

				AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
				CompleteSettlementQuestsData completeQuestData = data as CompleteSettlementQuestsData;
				if(completeQuestData != null)
					return completeQuestData.Amount;

				return 0;
			}
		}
		
		public override void OnEnable()
		{
			base.OnEnable();
			
			QuestManager.OnQuestClaimed += EventManager_OnQuestClaimed;



			AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
			CompleteSettlementQuestsData completeQuestData = data as CompleteSettlementQuestsData;
			// Recomputed at enable, so progress made while the condition was disabled is picked
			// up. UpdateCondition is not called at this point.
			CurrentAmount = GetSettlementQuestsCount(completeQuestData.MenuData);
		}

		protected int GetSettlementQuestsCount(MenuBaseData menuBaseData)
		{
			int amount = 0;
			// Returns 0 when there is no menu data or no quest tabs. Otherwise the first tab is
			// loaded, and GetCurrentQuest is summed for indices from 0 up to the number of tabs.
			if(menuBaseData != null)
			{
				SettlementQuestsTab[] tabs = menuBaseData.GetMenuTabs<SettlementQuestsTab>();
				if(tabs != null)
				{
					tabs[0].Load(false);
					for(int i = 0; i < tabs.Length; i++)
					{
						amount += tabs[0].GetCurrentQuest(i);
					}
				}
			}
			return amount;
		}

		public override void OnDisable()
		{
			base.OnDisable();
			
			QuestManager.OnQuestClaimed -= EventManager_OnQuestClaimed;
			
		}
		
		protected virtual void EventManager_OnQuestClaimed(QuestData questData)
		{
			// Claims of other quest types leave progress unchanged.
			if(questData.QuestType == QuestType.Custom)
			{
				AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
				CompleteSettlementQuestsData completeQuestData = data as CompleteSettlementQuestsData;
				CurrentAmount = GetSettlementQuestsCount(completeQuestData.MenuData);
				UpdateCondition();
			}
		}
		
	}
}
