/*
 * Lists each projectile type with the player's owned amount and a hard-currency price, one unit
 * per purchase. Rows need the ammo tab of the current menu data, so the base update runs only when
 * that tab is found. IgnoreCondition flags unlimited-ammo projectiles.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.Hub
{
	public class BuyAmmoPage : BuySelectListPage<ProjectileData>
	{
		public override string SaveID { get { return "BuyAmmoPage"; } }
		protected override BuySelectListItem ListItemPrefab { get { return UpgradeListItem; } }

		protected override List<ProjectileData> ShopList { get { return Database.Instance.Projectiles; } }

		public static System.Action<ProjectileType> OnBuyAmmo;

		public UpgradeListItem UpgradeListItem;

		protected AmmoTab _ammoTab;
        protected GlobalStats _globalStats;

		protected override void Init()
		{
			// Cached before base.Init for the price formula in SetListdata.
			_globalStats = Database.Instance.GlobalStats;
			base.Init();
		}

		protected override void MenuUpdate()
		{
			_ammoTab = MenuData.GetMenuTab<AmmoTab>();

			if(_ammoTab != null)
			{
				base.MenuUpdate();
			}
			else
			{
				Debug.LogError("AmmoTab is NULL");
			}
		}

		protected override void SetListdata(BuySelectListItem listItem, ProjectileData shopItem, int index)
		{
			var upgradeListItem = (UpgradeListItem)listItem;
			upgradeListItem.SetIcon(shopItem.AmmoIcon);
			upgradeListItem.Select = false;
			upgradeListItem.SetName(shopItem.Name);
			upgradeListItem.SetDescription(shopItem.Description);
			upgradeListItem.Column2Title(I2.Loc.ScriptLocalization.Get("Hub/OWNED"));

			var playerammount = Account.Instance.AmmoAmounts.Property[shopItem.Type];

			// An owned amount of zero or less is shown in red.
			if (playerammount<=0)
			{
				upgradeListItem.SetItemDescription("<size=30><color=red>" + Account.Instance.AmmoAmounts.Property[shopItem.Type].ToString() + "</color></size>");
			}
			else 
			{
				upgradeListItem.SetItemDescription("<size=30>" + Account.Instance.AmmoAmounts.Property[shopItem.Type].ToString() + "</size>");
			}

			AmmoTab.UnlockInfo unlockInfo = _ammoTab.GetFlagUnlockInfo(shopItem.Type);

			// Above the menu level, the row shows the required level instead of a price and uses
			// the level-required button state.
			if (shopItem.ShopLvlRequired > MenuData.GetLevel())
			{
				upgradeListItem.SetLevel(shopItem.ShopLvlRequired);
                upgradeListItem.SetButtonState(ActiveType.LevelRequired);
			}
			else
			{
                // The price is the unlock info price times the global max ammo price times the
                // projectile's own price, rounded; e.g. 0.5 × 100 × 1.2 = 60.
                upgradeListItem.SetPrice(Mathf.RoundToInt(unlockInfo.Price * _globalStats.AmmoMaxPrice * shopItem.Price));
				upgradeListItem.SetButtonState(ActiveType.Buy);
			}
		}

		protected override bool IgnoreCondition(ProjectileData shopItem, int index)
		{
			return shopItem.IsUnlimitedAmmo;
		}

		protected override void OnClickBuy(int index, BuySelectListItem listItem)
		{
			ProjectileData projectileData = ShopList[index];

			// PurchaseItem returns whether the currency was spent; if it returns false, nothing
			// else happens.
			if (WelbeVel.Singleton<Account>.Instance.HardCurrencyProperty.PurchaseItem(listItem.price, listItem.BuyButton.transform.position, projectileData.Type.ToString()))
			{
                WelbeVel.Singleton<Account>.Instance.AddAddAmmo(projectileData.Type, 1);
				// Redrawing the row shows the new owned amount right after one unit is added.
				SetListdata(listItem, projectileData, index);

                if (OnBuyAmmo != null) { OnBuyAmmo(projectileData.Type); }

                WelbeVel.Analytics.AnalyticsManager.CreateEvent("Bought Ammo", projectileData.Type.ToString());
			}
		}
	}
}
