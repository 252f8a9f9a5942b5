/*
 * Counts opened treasure chests that match a configured set of chest IDs. FirstTimeCreated stores
 * the target and chestName from the star's data. On each OpenComplete event, the accepted IDs come
 * from the category whose Id equals chestName when UseRandom is set and such a category exists;
 * otherwise they come from the data's fixed Chest entry.
 */
namespace WelbeVel.Achievements
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using WelbeVel.MiniGames.Treasury;

	[System.Serializable]
	[DataContract]
	public class OpenTreasureChestCondition : AchievementCondition
	{
		/// <summary>
		/// The category Id chosen in FirstTimeCreated; it is also used to look up the chest label
		/// shown in Description.
		/// </summary>
		[DataMember]
		public string chestName;

		public OpenTreasureChestCondition()
		{
		}

		public override string Description
		{
			get
			{
				TreasureChest chest = Singleton<Database>.Instance.GlobalTreasuryItems.GetTreasureChest(chestName);
				string chestLabel = string.Empty;
				// The label falls back to Normal when no chest of that name is in the database, so
				// a target of 5 gives "5 Normal".
				if(chest != null)
					chestLabel = " " + chest.ItemName;
				else
					chestLabel = " Normal";

				return AchievementData.GetDescription(CurrentStar).Replace("{x}", MaxAmount.ToString() + chestLabel);
			}
		}

		/// <summary>
		/// Gets called once when the object is loaded and there wasn't any data found
		/// </summary>
		public override void FirstTimeCreated()
		{
			AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
			OpenTreasureChestData openTreasureChestData = data as OpenTreasureChestData;
			
			if(openTreasureChestData != null)
			{
				maxAmount = openTreasureChestData.GetAmount();
				chestName = openTreasureChestData.GetChestName();
			}
		}

		public override int MaxAmount {
			get {
				AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
				OpenTreasureChestData openTreasureChestData = data as OpenTreasureChestData;
				if(openTreasureChestData != null)
				{
					if(openTreasureChestData.UseRandom)
						return maxAmount;
					else
						return openTreasureChestData.Amount;
				}
				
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
			// chestCategory is null when no category Id equals chestName, and the ID lookup then
			// falls through to the fixed Chest list.
			OpenTreasureChestData.ChestCategory chestCategory = Array.Find(openTreasureChestData.ChestCategorys, (a) => a.Id == chestName);
			string[] ids;
			if(chestCategory != null && openTreasureChestData.UseRandom)
			{
				ids = chestCategory.ChestNames;
			}
			else
			{
				ids = openTreasureChestData.Chest.ChestNames;
			}

			// An empty ID list accepts only a chest whose ID is Normal; otherwise the opened chest
			// ID must appear in the list. Each match adds one, whatever rewards the chest held.
			if(Array.Find(ids, (a) => a == chestId) != null || (ids.Length == 0 && chestId == "Normal"))
			{
				currentAmount ++;
				UpdateCondition();
			}
		}
	}
}
