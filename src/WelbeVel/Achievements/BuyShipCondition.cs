/*
 * Tracks how many ships the player has unlocked by keeping their IDs in OwndedShips rather than a
 * counter. OnEnable rescans the database through RefreshCondition and then listens for unlock
 * events. CurrentAmount is the list size minus AmountOffset, and Copy moves that offset forward on
 * the target condition so the next star counts only ships beyond those this one needed.
 */
namespace WelbeVel.Achievements
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using WelbeVel;
	using WelbeVel.Hub;
	using WelbeVel.Garage;


	[System.Serializable]
	[DataContract]
	public class BuyShipCondition : AchievementCondition
	{
		/// <summary>
		/// Number of owned ships already used up by earlier stars; it is subtracted from the list
		/// size in CurrentAmount.
		/// </summary>
		[DataMember]
		public int AmountOffset = 0;

		[DataMember]
		public List<string> OwndedShips = new List<string>();

		public BuyShipCondition()
		{
		}
		
		public override int MaxAmount {
			get {
				AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
				BuyShipData buyShipData = data as BuyShipData;
				if(buyShipData != null)
					return buyShipData.Amount;

				return 0;
			}
		}

		public override int CurrentAmount {
			get {
				// Clamped at zero so an offset larger than the list never yields a negative count.
				return Mathf.Max(OwndedShips.Count - AmountOffset, 0);
			}
		}

		public override void Copy (ref AchievementCondition achievementCondition)
		{
			RefreshCondition();

			BuyShipCondition data = achievementCondition as BuyShipCondition;

			// The ship list is refreshed first so the count is current. Example: MaxAmount 3,
			// AmountOffset 0 and five owned ships give the target an offset of 3, so its
			// CurrentAmount is 5 - 3 = 2. The clamp keeps the offset between 0 and the owned
			// count.
			data.AmountOffset = Mathf.Clamp(MaxAmount + AmountOffset, 0, OwndedShips.Count);

		}

		public override void OnEnable()
		{
			base.OnEnable();

			RefreshCondition();
			UpdateCondition();
			HubEvents.OnUnlockShip += EventManager_OnUnlockShip;
		}

		public override void RefreshCondition()
		{
			foreach(Database.Ship ship in Singleton<Database>.Instance.Ships)
			{
				if(ship != null)
				{
					Singleton<Database>.Instance.InitShip(ship);
					
					ShipObject shipObject = ship.Prefab.GetComponent<ShipObject>();
					if(shipObject != null)
					{
						PlayerShipData playerShipData = shipObject.ShipData as PlayerShipData;
						// Ships whose UnlockType is Unlocked are skipped, so only ships that
						// needed unlocking and whose stats report them unlocked are added.
						// Contains keeps IDs from being listed twice.
						if(playerShipData != null && playerShipData.UnlockType != UnlockType.Unlocked)
						{
							ShipStats shipStats = playerShipData.GetShipStats();
							if(shipStats != null && shipStats.Unlocked)
							{
								if(!OwndedShips.Contains(ship.ID))
								{
									OwndedShips.Add(ship.ID);
								}
							}
						}
					}
				}
			}

		}

		public override void OnDisable()
		{
			base.OnDisable();

			HubEvents.OnUnlockShip -= EventManager_OnUnlockShip;
		}

		protected virtual void EventManager_OnUnlockShip(string shipName)
		{
			// A repeated unlock event for an ID already listed leaves the list unchanged, but
			// UpdateCondition still runs.
			if(!OwndedShips.Contains(shipName))
			{
				OwndedShips.Add(shipName);
			}

			UpdateCondition();
		}


	}
}
