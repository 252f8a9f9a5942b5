/*
 * A meta-achievement over the current daily achievements: progress counts how many of them are
 * complete, leaving out the types listed in IgnoreType. The daily set is fetched from
 * AchievementManager on every MaxAmount read, refresh, enable and disable. OnEnable hooks OnClaim
 * on each daily achievement and rebuilds the list, and every claim refreshes and reevaluates.
 * Because OnDisable fetches the set again, it unsubscribes only from achievements that are daily
 * at that moment.
 */
namespace WelbeVel.Achievements
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using UnityEngine;
	using WelbeVel.Tools;

	[System.Serializable]
	[DataContract]
	public class CompleteAllAchievementsDailyCondition : AchievementCondition
	{
		/// <summary>
		/// Rebuilt from empty on each refresh; GetConditions hands out a new array copy of it.
		/// </summary>
		protected List<ConditionInfo> conditionsInfo = new List<ConditionInfo>();

		public CompleteAllAchievementsDailyCondition()
		{
		}

		public override bool CanShowOnlyBigUI
		{
			get
			{
				return true;
			}
		}
		public override bool ResetClaimAmount
		{
			get
			{
				//always reset the claim amount
				return true;
			}
		}

		public override int MaxAmount
		{
			get
			{
				if(AchievementData != null)
				{
					AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
					CompleteAllAchievementsDailyData conditionData = data as CompleteAllAchievementsDailyData;
					if(conditionData != null)
					{
						//Get all the daily achievements
						AchievementCondition[] dailyAchievements = AchievementManager.GetDailyAchievementsCondition();
						int amount = 0;
						// Example: five daily achievements, one of them of an ignored type, give a
						// target of 4.
						for(int i = 0; i < dailyAchievements.Length; i++)
						{
							//Skip all types
							if(!ArrayHelper.ContainsType(conditionData.IgnoreType, dailyAchievements[i].GetType()))
							{
								amount++;
							}

						}

						return amount;
					}
				}

				return 0;
			}
		}

		public override ConditionInfo[] GetConditions()
		{
			return conditionsInfo.ToArray();
		}

		public override void RefreshCondition()
		{
			AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
			CompleteAllAchievementsDailyData conditionData = data as CompleteAllAchievementsDailyData;
			AchievementCondition[] dailyAchievements = AchievementManager.GetDailyAchievementsCondition();
			// Cleared before refilling so entries for achievements that are no longer daily do not
			// linger.
			conditionsInfo.Clear();

			CurrentAmount = 0;
			
			
			//Loop through the need to complete achievements
			for(int i = 0; i < dailyAchievements.Length; i++)
			{
				AchievementCondition condition = dailyAchievements[i];
				//Skip the ignore types
				if(dailyAchievements[i] == null || ArrayHelper.ContainsType(conditionData.IgnoreType, condition.GetType()))
				{
					continue;
				}
				
				//Fill in the data for the chievements widget
				ConditionInfo info = new ConditionInfo();
				conditionsInfo.Add(info);

				info.Title = condition.Title;
				info.IsComplete = dailyAchievements[i].IsComplete();
				if(info.IsComplete)
					CurrentAmount++;
			}
		}

		public override void OnEnable()
		{
			base.OnEnable();
			
			AchievementCondition[] dailyAchievements = AchievementManager.GetDailyAchievementsCondition();
			foreach(AchievementCondition achievementData in dailyAchievements)
			{
				if(achievementData == null)
					continue;
				
				// Each daily condition is looked up again by its AchievementId, and the instance
				// the manager returns is the one subscribed.
				AchievementCondition achievementCondition = AchievementManager.GetAchievementCondition(achievementData.AchievementId);
				if(achievementCondition != null)
				{
					achievementCondition.OnClaim += EventManager_AchievementUpdate;
				}
			}
			
			RefreshCondition();
		}
		
		public override void OnDisable()
		{
			base.OnDisable();
			
			AchievementCondition[] dailyAchievements = AchievementManager.GetDailyAchievementsCondition();
			foreach(AchievementCondition achievementData in dailyAchievements)
			{
				if(achievementData == null)
					continue;
				
				AchievementCondition achievementCondition = AchievementManager.GetAchievementCondition(achievementData.AchievementId);
				if(achievementCondition != null)
				{
					achievementCondition.OnClaim -= EventManager_AchievementUpdate;
				}
			}
		}
		
		protected virtual void EventManager_AchievementUpdate(AchievementCondition achievementCondition)
		{
			// A claim from an achievement carrying this one's own ID is only logged, and progress
			// is not refreshed.
			if(achievementCondition.AchievementId == AchievementId)
			{
				Debug.LogError("An Achievement '" + AchievementId + "' has the same Id as this achievement");
			}
			else
			{
				RefreshCondition();
				UpdateCondition();
			}
		}
		
	}
}
