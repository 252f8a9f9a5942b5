/*
 * Counts enemies killed on the battle map. Events are hooked only between OnEnterBattleMap and
 * OnDisableBattleMap, and each kill adds one and calls UpdateCondition. The target is the amount
 * stored in FirstTimeCreated when UseRandomAmount is set, otherwise MaxKills, and Description
 * fills {x} with it.
 */
namespace WelbeVel.Achievements
{
	using UnityEngine;
	using System;
	using System.Runtime.Serialization;

	[System.Serializable]
	[DataContract]
	public class KillCondition : AchievementCondition
	{
		public KillCondition()
		{
		}

		/// <summary>
		/// Gets called once when the object is loaded and there wasn't any data found
		/// </summary>
		public override void FirstTimeCreated()
		{
			AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
			KillAchievementData missionData = data as KillAchievementData;
			
			if(missionData != null)
			{
				maxAmount = missionData.GetAmount();
			}

		}

		public override int MaxAmount {
			get {
				AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
				KillAchievementData missionData = data as KillAchievementData;
				// The fixed target comes from MaxKills rather than an Amount field.
				if(missionData.UseRandomAmount)
					return maxAmount;

				return missionData.MaxKills;
			}
		}

		public override string Description {
			get {
				return AchievementData.GetDescription(CurrentStar).Replace("{x}", MaxAmount.ToString());
			}
		}

		public override void OnEnterBattleMap()
		{
			EventManager.OnEnemyKilled += EventManager_OnEnemyKilled;
		}

		public override void OnDisableBattleMap()
		{
			EventManager.OnEnemyKilled -= EventManager_OnEnemyKilled;
		}

		protected virtual void EventManager_OnEnemyKilled(Transform trans)
		{
			currentAmount ++;
			UpdateCondition();
		}

	}
}
