/*
 * Counts ammo purchases of one projectile type toward an achievement tier. FirstTimeCreated copies
 * the target and the projectile type from the star's BuyAmmoData into the serialized fields. After
 * that, the handler subscribed in OnEnable adds one for each matching purchase and calls
 * UpdateCondition.
 */
namespace WelbeVel.Achievements
{
	using UnityEngine;
	using System;
	using System.Runtime.Serialization;
	using WelbeVel.Hub;

	[System.Serializable]
	[DataContract]
	public class BuyAmmoCondition : AchievementCondition
	{
		[DataMember]
		public ProjectileType projectileType;

		public BuyAmmoCondition()
		{
		}

		/// <summary>
		/// Gets called once when the object is loaded and there wasn't any data found
		/// </summary>
		public override void FirstTimeCreated()
		{
			AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
			BuyAmmoData buyAmmoData = data as BuyAmmoData;
			if(buyAmmoData != null)
			{
				maxAmount = buyAmmoData.GetAmount();
				projectileType = buyAmmoData.GetProjectileType();
			}
		}

		public override int MaxAmount {
			get {
				AchievementConditionData data = AchievementData.GetAchievementCondition(CurrentStar);
				BuyAmmoData buyAmmoData = data as BuyAmmoData;
				if(buyAmmoData != null)
				{
					// When the data generates its amount (GenerateType not None), the value stored
					// by FirstTimeCreated is returned. Otherwise the authored Amount is read on
					// every access.
					if(buyAmmoData.GenerateType != GenerateType.None)
						return maxAmount;
					else
						return buyAmmoData.Amount;
				}

				return 0;
			}
		}

		public override string Description {
			get {

				ProjectileData projectileObj = Singleton<Database>.Instance.GetProjectile(projectileType);
				if(projectileObj != null)
				{
					// The {x} placeholder becomes the target followed by the projectile name, for
					// example MaxAmount 20 gives "20 " plus the localized name. When the database
					// has no entry for the type, the enum name is used instead.
					return AchievementData.GetDescription(CurrentStar).Replace("{x}", MaxAmount.ToString() + " " + projectileObj.GetLocalizedName());
				}
				else
					return AchievementData.GetDescription(CurrentStar).Replace("{x}", MaxAmount.ToString() + " " + projectileType.ToString());
			}
		}

		public override void OnEnable()
		{
			base.OnEnable();

			BuyAmmoPage.OnBuyAmmo += EventManager_OnBuyAmmo;
		}

		public override void OnDisable()
		{
			base.OnDisable();

			BuyAmmoPage.OnBuyAmmo -= EventManager_OnBuyAmmo;
		}

		protected virtual void EventManager_OnBuyAmmo(ProjectileType type)
		{
			// Purchases of other projectile types are ignored. The event carries only the type, so
			// each matching purchase counts as one.
			if(type == projectileType)
			{
				currentAmount += 1;
				UpdateCondition();
			}
		}
	}
}
