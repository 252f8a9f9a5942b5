/*
 * Shows every flag in the database as a buy/select row and tracks which flag the current ship
 * flies. MenuUpdate fetches the current ship's garage player and the flags tab, and refreshes the
 * list only when the tab exists. SetListdata then gives each row one state, checked in order:
 * selected, owned, level-locked or buyable. Selecting writes the flag ID to the ship's save stats
 * and saves them; buying spends hard currency, adds the ID to the unlock list saved under SaveID,
 * then selects the flag.
 */
namespace WelbeVel.Hub
{
	using WelbeVel.Analytics;
	using WelbeVel.Garage;

	using UnityEngine;

	/// <summary>
	/// Flags page. Pages needs to inherit BuySelectListPage
	/// </summary>
	public class FlagsPage : BuySelectListPage<Database.Flag>
	{
		public FlagListItem ListItem;
		/// <summary>
		/// Index of the flag whose ID is "Default", or -1 when none matches; with -1 a ship without
		/// a flag gets no selected row.
		/// </summary>
		protected int _defaultSeltect = -1;

		protected GaragePlayer _garagePlayer;
		protected FlagsTab _flagsTab;
        protected string item = string.Empty;

		protected GlobalStats _globalStats;

		protected override BuySelectListItem ListItemPrefab { get { return ListItem; } }
		protected override System.Collections.Generic.List<Database.Flag> ShopList
		{
			get { return Singleton<Database>.Instance.Flags; }
		}

		public override string SaveID
		{
			get
			{
				return "FlagUnlocks";
			}
		}

		protected override void Init()
		{
			_globalStats = Singleton<Database>.Instance.GlobalStats;
			_defaultSeltect = ShopList.FindIndex(a => a.ID == "Default");
			Load();
			base.Init();
		}

		protected override void MenuUpdate()
		{
			_garagePlayer = ((GarageMenu)ItemSelect<GaragePlayer>.GetInstance("Shop")).GetItem(Singleton<Account>.Instance.CurrentShipId.Property);
			_flagsTab = MenuData.GetMenuTab<FlagsTab>();
			
			// SetListdata reads unlock info from the flags tab, so without the tab the list is
			// left as it was.
			if (_flagsTab != null)
			{
				base.MenuUpdate();
			}
		}

		protected override void  SetListdata(BuySelectListItem ListItem, Database.Flag ShopItem, int index)
		{
			var item = (FlagListItem)ListItem;
			Singleton<Database>.Instance.InitFlag(ShopItem);
			item.FlagIconImage.sprite = ShopItem.Icon;
            this.item = ShopItem.ID;
			ListItem.Select = false;
			if (_garagePlayer == null)
			{
				Debug.Log("_garagePlayer is null!");
				return;
			}
			
			// The ship's own flag is selected; if its FlagId is null or empty the Default row
			// stands in, e.g. FlagId "" with Default at index 0 selects row 0.
			if (_garagePlayer.ShipSaveStats.FlagId == ShopItem.ID || (string.IsNullOrEmpty(_garagePlayer.ShipSaveStats.FlagId) && _defaultSeltect == index))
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
		
			var info = _flagsTab.GetFlagUnlockInfo(ShopItem.FlagCat);
		
			// Lock level and price are per flag category. With LockedLevel 4 and player level 3
			// the row is locked and shows 5; at level 4 it becomes buyable.
			if (info.LockedLevel > MenuData.GetLevel())
			{
				ListItem.SetLevel(info.LockedLevel + 1);
				ListItem.SetButtonState(ActiveType.LevelRequired);
				return;
			}
			else
			{
				// info.Price scales the global maximum, e.g. 0.25 × FlagsMaxPrice 400 gives 100.
				ListItem.SetPrice(Mathf.RoundToInt(info.Price * _globalStats.FlagsMaxPrice));

				ListItem.SetButtonState(ActiveType.Buy);
                
			}
		}
				
		protected override void OnClickSelect(int index, BuySelectListItem listItem)
        {
            _garagePlayer.ShipSaveStats.FlagId = ShopList[index].ID;
			_garagePlayer.Save();
			UpdateList();
			AnalyticsManager.CreateEvent("Set Flags/Flags Customization", ShopList[index].ID);
		}

		protected override void OnClickBuy(int index, BuySelectListItem listItem)
		{
			var id = ShopList[index].ID;
			if (Singleton<Account>.Instance.HardCurrencyProperty.PurchaseItem(_listItem[index].price, listItem.transform.position, id))
			{
				_listItem[index].SetButtonState(ActiveType.Select);

				if (!_unLockedItem.Contains(id))
				{
					_unLockedItem.Add(id);
				}

				// The page's own select (a sail page's sets the sail) sets and saves the ship's choice.
				OnClickSelect(index, listItem);
				// Unlocks are saved under SaveID, separately from the ship's chosen item, which is
				// saved just above.
				Save();
				AnalyticsManager.CreateEvent("Bought Flags/Flags Customization", id);
			}
		}
	}
}
