/*
 * Counts completed daily wheel spins. The target is either an amount fixed once in
 * FirstTimeCreated or the authored Amount, chosen by UseRandomAmount, and Description fills {x}
 * with it. Each OnSpinComplete event adds one and calls UpdateCondition.
 */
namespace WelbeVel.Achievements
{
	using UnityEngine;
	using WelbeVel.SpinTheWheel;
	using System;
	using System.Runtime.Serialization;

	[System.Serializable]
	[DataContract]
	public class DailySpinCondition : AchievementCondition
	{
		public DailySpinCondition()
		{
		}


		public override string Description {
			get {
				return AchievementData.GetDescription(CurrentStar).Replace("{x}", MaxAmount.ToString());
			}
		}

		/// <summary>
		/// Gets called once when the object is loaded and there wasn't any data found
		/// </summary>
		public override void FirstTimeCreated()
		{
			AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
			DailySpinData dailySpinData = data as DailySpinData;
			
			if(dailySpinData != null)
			{
				maxAmount = dailySpinData.GetAmount();
			}

		}

		public override int MaxAmount {
			get {
				AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
				DailySpinData missionData = data as DailySpinData;
				if(missionData != null)
				{
					// With UseRandomAmount set, the value stored by FirstTimeCreated is returned
					// rather than calling GetAmount on each read, so the target stays the same
					// between reads.
					if(missionData.UseRandomAmount)
						return maxAmount;
					else
						return missionData.Amount;
				}
				
				return 0;
			}
		}

		public override void OnEnable()
		{
			base.OnEnable();

			DailySpin.OnSpinComplete += EventManager_DailySpin;
		}

		public override void OnDisable()
		{
			base.OnDisable();
			
			DailySpin.OnSpinComplete -= EventManager_DailySpin;
		}

		protected virtual void EventManager_DailySpin(DailySpin dailySpin)
		{
			currentAmount ++;
			UpdateCondition();
		}

	}
}
