/*
 * A meta-achievement whose progress is the number of listed achievements that are complete.
 * OnEnable subscribes to the OnClaim event of each listed achievement's condition, looked up
 * through AchievementManager, and then RefreshCondition rebuilds conditionsInfo and recounts.
 * Every claim of a listed achievement repeats the refresh and calls UpdateCondition. OnDisable
 * walks the same list to unsubscribe.
 */
namespace WelbeVel.Achievements
{
	using System;
	using System.Runtime.Serialization;
	using UnityEngine;

	[System.Serializable]
	[DataContract]
	public class CompleteAchievementsCondition : AchievementCondition
	{
		/// <summary>
		/// Holds one entry per listed achievement for the widget. Entries are reused across
		/// refreshes and GetConditions returns the array as it is. It stays null until
		/// RefreshCondition first runs.
		/// </summary>
		protected ConditionInfo[] conditionsInfo;

		public CompleteAchievementsCondition()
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

		public override int MaxAmount
		{
			get
			{
				// AchievementData is null-checked here, so the target is 0 when no data is
				// assigned. Otherwise the target is the count of listed achievements.
				if(AchievementData != null)
				{
					AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
					CompleteAchievementsData completeAchievementsData = data as CompleteAchievementsData;
					if(completeAchievementsData != null)
						return completeAchievementsData.Achievements.Length;
				}

				return 0;
			}
		}

		public override ConditionInfo[] GetConditions()
		{
			return conditionsInfo;
		}

		public override void RefreshCondition()
		{
			AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
			CompleteAchievementsData completeAchievementsData = data as CompleteAchievementsData;
			// The array is sized again whenever the list length differs from the current size.
			if(conditionsInfo == null || conditionsInfo.Length != completeAchievementsData.Achievements.Length)
				conditionsInfo = new ConditionInfo[completeAchievementsData.Achievements.Length];
			
			// Progress is recomputed from zero rather than incremented, so repeated refreshes
			// never double count. Example: four listed achievements with two complete give
			// CurrentAmount 2 of MaxAmount 4.
			CurrentAmount = 0;
			

			//Loop through the need to complete achievements
			for(int i = 0; i < completeAchievementsData.Achievements.Length; i++)
			{
				AchievementData achievementData = completeAchievementsData.Achievements[i];
				AchievementCondition achievementCondition = AchievementManager.GetAchievementCondition(achievementData.AchievementId);

				//Fill in the data for the chievements widget
				if(conditionsInfo[i] == null)
					conditionsInfo[i] = new ConditionInfo();

				conditionsInfo[i].Title = achievementData.Title;
				// IsComplete is read from the other achievement's live condition, so the result
				// reflects that achievement's state at the moment of the refresh.
				conditionsInfo[i].IsComplete = achievementCondition.IsComplete();
				if(conditionsInfo[i].IsComplete)
					CurrentAmount++;
			}
		}

		public override void OnEnable()
		{
			base.OnEnable();
			
			AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
			CompleteAchievementsData completeAchievementsData = data as CompleteAchievementsData;
			foreach(AchievementData achievementData in completeAchievementsData.Achievements)
			{
				// Null list entries, and achievements with no registered condition, are skipped
				// when subscribing.
				if(achievementData == null)
					continue;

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
			
			AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
			CompleteAchievementsData completeAchievementsData = data as CompleteAchievementsData;
			foreach(AchievementData achievementData in completeAchievementsData.Achievements)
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
			// A claim from an achievement carrying this one's own ID is only logged as an error,
			// and no refresh runs.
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
