/*
 * Counts Christmas tree reward claims. Each OnClaimChristmasReward event received while enabled
 * adds one and calls UpdateCondition, measured against the Amount of the current star's data, or 0
 * when that data has another type.
 */
namespace WelbeVel.Achievements
{
	using UnityEngine;
	using WelbeVel.Hub;


	[System.Serializable]
	public class OpenChristmasTreePresentCondition : AchievementCondition
	{
		public OpenChristmasTreePresentCondition()
		{
		}
		public override int MaxAmount {
			get {
				AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
				OpenChristmasTreePresentData presentData = data as OpenChristmasTreePresentData;
				if(presentData != null)
					return presentData.Amount;
				
				return 0;
			}
		}

		
		public override void OnEnable()
		{
			base.OnEnable();
			
			ChristmasTreePage.OnClaimChristmasReward += EventManager_OnClaimChristmasReward;
		}
		
		public override void OnDisable()
		{
			base.OnDisable();

			ChristmasTreePage.OnClaimChristmasReward -= EventManager_OnClaimChristmasReward;
		}
		
		protected virtual void EventManager_OnClaimChristmasReward()
		{
			currentAmount++;
			UpdateCondition();
		}
	}
}
