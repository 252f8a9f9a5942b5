/*
 * Counts equipment rewards received from opened treasure chests. Each OpenComplete event adds one
 * for every reward whose runtime type is exactly EquipmentTreasure. UpdateCondition then
 * reevaluates the tier against the authored Amount.
 */
namespace WelbeVel.Achievements
{
	using UnityEngine;
	using MiniGames.Treasury;
	using System;
	using System.Collections.Generic;

	[System.Serializable]
	public class CollectUpgradeCardsCondition : AchievementCondition
	{
		public CollectUpgradeCardsCondition()
		{
		}

		public override int MaxAmount {
			get {
				AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
				CollectUpgradeCardsData collectingData = data as CollectUpgradeCardsData;
				if(collectingData != null)
					return collectingData.Amount;
				
				return 0;
			}
		}

		public override void OnEnable()
		{
			base.OnEnable();

			OpenTreasureAnimation.OnOpenComplete += EventManager_OnOpenComplete;
		}

		public override void OnDisable()
		{
			base.OnDisable();

			OpenTreasureAnimation.OnOpenComplete -= EventManager_OnOpenComplete;
		}

		protected virtual void EventManager_OnOpenComplete(string chestId, List<TreasureItem> currentRewards)
		{
			AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
			OpenTreasureChestData openTreasureChestData = data as OpenTreasureChestData;
			
			for(int i = 0; i < currentRewards.Count; i++)
			{
				TreasureItem item = currentRewards[i];
				// This is an exact type comparison, so subclasses of EquipmentTreasure are not
				// counted. A chest that yields three equipment rewards and one other reward adds
				// three.
				if(item.GetType() == typeof(EquipmentTreasure))
				{
					currentAmount++;
				}
			}
			UpdateCondition();
		}
	}
}
