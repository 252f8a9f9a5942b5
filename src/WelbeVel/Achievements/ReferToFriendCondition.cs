/*
 * Adds one for each enemy killed on the battle map, with the event hooked between OnEnterBattleMap
 * and OnDisableBattleMap. It then calls UpdateCondition and saves through
 * SettlementAchievementManager. The target is the Amount of ReferToFriendData.
 */
namespace WelbeVel.Achievements
{
	using UnityEngine;
	using System;


	[System.Serializable]
	public class ReferToFriendCondition : AchievementCondition
	{
		public ReferToFriendCondition()
		{
		}
		
		public override int MaxAmount {
			get {
				AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
				ReferToFriendData referData = data as ReferToFriendData;
				if(referData != null)
					return referData.Amount;
				
				return 0;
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
			currentAmount += 1;
			UpdateCondition();
			// The save runs right after each update, so every kill triggers a save.
			SettlementAchievementManager.Save();
		}
	}
}
