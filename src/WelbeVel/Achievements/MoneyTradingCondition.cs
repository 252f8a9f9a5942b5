/*
 * Adds up the amounts reported by market sell events toward the authored Amount. Each OnSellItems
 * event adds its amount and calls UpdateCondition.
 */
namespace WelbeVel.Achievements
{
	using UnityEngine;
	using System;
	using WelbeVel.Hub;

	[System.Serializable]
	public class MoneyTradingCondition : AchievementCondition
	{
		public MoneyTradingCondition()
		{
		}

		public override int MaxAmount {
			get {

				AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
				MoneyTradingData tradingData = data as MoneyTradingData;
				if(tradingData != null)
					return tradingData.Amount;

				return 0;
			}
		}

		public override void OnEnable()
		{
			base.OnEnable();

			MarketSellPage.OnSellItems += EventManager_OnSellItems;
		}

		public override void OnDisable()
		{
			base.OnDisable();

			MarketSellPage.OnSellItems -= EventManager_OnSellItems;
		}

		protected virtual void EventManager_OnSellItems(int amount)
		{
			// The whole reported amount is added at once, so a single sale can pass the target in
			// one event.
			currentAmount += amount;
			UpdateCondition();
		}
	}
}
