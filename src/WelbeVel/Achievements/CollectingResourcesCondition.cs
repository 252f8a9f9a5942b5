/*
 * Adds up the amounts of items added to the inventory in the hub, toward a resource target.
 * FirstTimeCreated stores the generated amount, and MaxAmount chooses between that value and the
 * authored Amount. The OnAddInventoryItem handler adds each item's rounded amount and calls
 * UpdateCondition.
 */
namespace WelbeVel.Achievements
{
	using UnityEngine;
	using System;

	[System.Serializable]
	public class CollectingResourcesCondition : AchievementCondition
	{
		public CollectingResourcesCondition()
		{
		}

		/// <summary>
		/// Gets called once when the object is loaded and there wasn't any data found
		/// </summary>
		public override void FirstTimeCreated()
		{
			AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
			CollectingResourcesData collectResource = data as CollectingResourcesData;
			
			if(collectResource != null)
			{
				maxAmount = collectResource.GetAmount();
			}

		}


		public override string Description {
			get {
				return AchievementData.GetDescription(CurrentStar).Replace("{x}", MaxAmount.ToString());
			}
		}

		public override int MaxAmount {
			get {
				AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
				CollectingResourcesData collectResource = data as CollectingResourcesData;
				if(collectResource != null)
				{
					// A generated target (GenerateType not None) uses the maxAmount stored by
					// FirstTimeCreated; otherwise the authored Amount is read.
					if(collectResource.GenerateType != GenerateType.None)
						return maxAmount;
					else
						return collectResource.Amount;
				}

				return 0;
			}
		}

		public override void OnEnable()
		{
			base.OnEnable();
			HubEvents.OnAddInventoryItem += EventManager_OnItemAmountChanged;
		}

		public override void OnDisable()
		{
			base.OnDisable();
			HubEvents.OnAddInventoryItem -= EventManager_OnItemAmountChanged;
		}

		protected virtual void EventManager_OnItemAmountChanged(InventoryType type, InventoryItem item)
		{
			// Items of type None are ignored, and the inventory type argument is not examined. The
			// float amount is rounded to an int before adding, so an item amount of 3.6 adds 4.
			if(item.Type != ItemType.None)
			{
				currentAmount += Mathf.RoundToInt(item.Amount);
				UpdateCondition();
			}
		}
	}
}
