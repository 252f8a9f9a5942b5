namespace WelbeVel.Achievements
{
	using UnityEngine;
	using MissionMap;

	/// <summary>
	/// Counts Christmas treasures found on the mission map, and saves through
	/// SettlementAchievementManager after each find.
	/// </summary>
	[System.Serializable]
	public class BeaconsPresentsCondition : AchievementCondition
	{
		public BeaconsPresentsCondition()
		{
		}

		/// <summary>
		/// Gets the max amount.
		/// </summary>
		/// <value>The max amount.</value>
		public override int MaxAmount {
			get {
				// Returns 0 when the current star's data is not BeaconsPresentsData, so a
				// mismatched setup shows no target instead of throwing.
				AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
				BeaconsPresentsData beaconsPresentsData = data as BeaconsPresentsData;
				if(beaconsPresentsData != null)
					return beaconsPresentsData.Amount;

				return 0;
			}
		}

		/// <summary>
		/// Raises the enter mission map event.
		/// </summary>
		public override void OnEnterMissionMap()
		{
			// Subscribed only while the mission map is active; the matching unsubscribe is in
			// OnDisableMissionMap.
			MissionMapEvents.OnChristmasTreasureFound += MissionMapEvents_OnChristmasTreasureFound;
		}

		/// <summary>
		/// Raises the disable mission map event.
		/// </summary>
		public override void OnDisableMissionMap()
		{
			MissionMapEvents.OnChristmasTreasureFound -= MissionMapEvents_OnChristmasTreasureFound;
		}
		
		/// <summary>
		/// Handles the mission map events on christmas treasure found.
		/// </summary>
		private void MissionMapEvents_OnChristmasTreasureFound()
		{
			currentAmount++;
			UpdateCondition();
			// Progress is saved on every find, unlike the hub conditions, which only call
			// UpdateCondition.
			SettlementAchievementManager.Save();
		}
	}
}
