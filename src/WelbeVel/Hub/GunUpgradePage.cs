/*
 * Shows the database's gun upgrades as buy/select rows, where the chosen upgrade is one
 * account-wide ID rather than a per-ship choice. Upgrades tied to a treasure stay hidden until
 * that treasure is collected. Each visible row gets one state in order: selected, owned,
 * level-locked or buyable, with level and price taken from the upgrade itself. Buying adds the ID
 * to the unlock list saved under SaveID without selecting it, and a level-locked row's action
 * opens the upgrade page.
 */
namespace WelbeVel.Hub
{
	using WelbeVel.Analytics;
	
	using UnityEngine;

	/// <summary>
	/// Gun upgrade page. Pages needs to inherit BuySelectListPage
	/// </summary>
	public class GunUpgradePage : BuySelectListPage<GunModifiere>
	{
		public UpgradeListItem UpgradeListItem;

		protected GlobalStats _globalStats;

		public override string SaveID
		{
			get
			{
				return "ShopGunUpgrades";
			}
		}


		protected override BuySelectListItem ListItemPrefab { get { return this.UpgradeListItem; } }
		protected override System.Collections.Generic.List<GunModifiere> ShopList
		{
			get { return Singleton<Database>.Instance.GunsUpgrades; }
		}
		
		protected override void Init()
		{
			_globalStats = Singleton<Database>.Instance.GlobalStats;
			Load();
			base.Init();
		}

		
		protected override void  SetListdata(BuySelectListItem ListItem, GunModifiere ShopItem, int index)
		{
			var item = (UpgradeListItem)ListItem;

			// The row is deactivated and left before its text, icon or button state is set.
			if (ShopItem.TreasureRequirement && Singleton<Account>.Instance.CollectedTreasures.Property.FindIndex(x => x == ShopItem.TreasureID) == -1)
			{
				item.gameObject.SetActive(false);
				return;
			}

            item.SetName(ShopItem.Name);
            item.SetDescription(ShopItem.Description);
            item.SetItemDescription(ShopItem.Boost);
            item.SetIcon(ShopItem.Icon);
            
            ListItem.Select = false;

			if (Singleton<Account>.Instance.CurrentGunUpgradeId.Property == ShopItem.ID)
			{
				ListItem.Select = true;
				ListItem.SetButtonState(ActiveType.Select);
				return;
			}
			
			if (_unLockedItem.Contains(ShopItem.ID) || ShopItem.ID == "Default")
			{
				ListItem.SetButtonState(ActiveType.Select);
				return;
			}

			// ShopLvlRequired 2 at player level 1 locks the row and shows 3.
			if (ShopItem.ShopLvlRequired > MenuData.GetLevel())
			{
				ListItem.SetLevel(ShopItem.ShopLvlRequired + 1);
				ListItem.SetButtonState(ActiveType.LevelRequired);
				return;
			}
			else
			{
				// Price is a fraction of the global maximum, e.g. 0.5 × GunsMaxUpgradePrice 200
				// gives 100.
				ListItem.SetPrice(Mathf.RoundToInt(ShopItem.Price * _globalStats.GunsMaxUpgradePrice));
				
				ListItem.SetButtonState(ActiveType.Buy);
			}
		}

		protected override void OnClickSelect(int index, BuySelectListItem listItem)
		{
			Singleton<Account>.Instance.CurrentGunUpgradeId.Property = ShopList[index].ID;
			UpdateList();
		}

		protected override void OnClickBuy(int index, BuySelectListItem listItem)
		{
			var id = ShopList[index].ID;
			// The clicked row's price is charged, and the upgrade's Name, not its ID, labels the
			// purchase.
			if (Singleton<Account>.Instance.HardCurrencyProperty.PurchaseItem(listItem.price, listItem.BuyButton.transform.position, ShopList[index].Name))
			{
				_listItem[index].SetButtonState(ActiveType.Select);

				if (!_unLockedItem.Contains(id))
				{
					_unLockedItem.Add(id);
				}

				Save();
				UpdateList();
				AnalyticsManager.CreateEvent("Bought Ammo", ShopList[index].Name);
			}
		}

		protected override void OnLevelRequired(int index, BuySelectListItem listItem)
		{
			HubEvents.OpenUpgradePage();
		}
	}
}
