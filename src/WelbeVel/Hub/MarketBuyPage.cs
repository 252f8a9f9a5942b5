/*
 * Lets the player fill a basket of goods at a market and pay for it in one purchase.
 * _inventoryItems holds the pending amount per item type; changes from MarketCurrentItem arrive in
 * OnItemChange, which updates the running totals, the buy button and the ship bars. The toggle
 * group picks the destination inventory, and for the ship inventory the basket is capped by item
 * capacity and slot count. A successful buy charges hard currency, moves the goods into the
 * account's inventory, lowers the market's stock and empties the basket, while limited-stack
 * markets refresh their stock every frame.
 */
namespace WelbeVel.Hub
{
	using System;
	using System.Collections.Generic;

	using UnityEngine;
	using UnityEngine.UI;

	using WelbeVel.Analytics;
	using WelbeVel.Quests;
	using WelbeVel.UI;

	/// <summary>
	/// Use this page on Markets to buy goods
	/// </summary>
	public class MarketBuyPage : MarketResourceList
	{
		[Header("Market Page")]
		public UIButton BuyButton;
		public UIToggleGroup ToggleGroup;
		public MarketCurrentItem MarketCurrentItem;

		[SerializeField]
		protected InventoryType _inventoryType;
        /// <summary>
        /// Raised with the total cost and the basket array after payment succeeds but before the
        /// amounts are added and zeroed, so listeners see the bought amounts.
        /// </summary>
        public static Action<int, InventoryItem[]> OnBuyItems;

		[Space]
		public ScrollRect Scroll;

        public Color NormalColor = Color.white;
        public Color FullColor = Color.red;

        [Header("Sliders")]
		public Text ShipHold;
		public Text ShipSlots;
		public Image ShipHoldImage;
		public Image ShipSlotsImage;

		/// <summary>
		/// Pending basket, one entry per item type; entries are looked up by Type, and
		/// SetAllInventoryItems fills slot i with (ItemType)i.
		/// </summary>
		protected InventoryItem[] _inventoryItems;
		/// <summary>
		/// The player's current holdings in the selected inventory type, used for every owned
		/// amount.
		/// </summary>
		protected List<InventoryItem> _currentInventoryItems;

		protected int _totalCost;
		/// <summary>
		/// After CalcAllAmounts, _totalItems and _totalSlots count owned goods plus the basket,
		/// while _totalCost counts only the basket.
		/// </summary>
		protected int _totalItems;
		protected int _totalSlots;
		/// <summary>
		/// Ship item capacity: inventory space times the rounded-up cargo upgrade, e.g. 8 × 25 =
		/// 200.
		/// </summary>
		protected int _maxStackSize;
		protected int _maxShipCargo;
		protected int _maxShipInventory;
		/// <summary>
		/// Set while OnClickBuy runs so a menu update during the purchase does not rebuild the
		/// list.
		/// </summary>
		protected bool _lockUpdateList;

        /// <summary>
        /// When true, the next UpdateList zeroes the basket; set on Init, on a null menu or the
        /// Hub, and around a successful buy, and cleared at the end of MenuUpdate.
        /// </summary>
        protected bool _resetAmount;

		public override string SaveID
		{
			get
			{
				return "MarketBuyPage";
			}
		}

		[HideInInspector]
		public int TotalCost { get { return _totalCost; } }

		protected override void Init()
		{
			base.Init();
			_inventoryItems = InventoryBehaviour.EmptyHubInventory().ToArray();
			_resetAmount = true;
			MarketCurrentItem.OnChange += OnItemChange;
		}

		protected override void Awake()
		{
			base.Awake();
			if (BuyButton != null)
			{
				BuyButton.onClick.AddListener(OnClickBuy);
			}

			// Menu changes are followed from Awake to OnDestroy, so the Hub reset is flagged even
			// while the page is disabled; the scroll-lock and toggle handlers only live between
			// OnEnable and OnDisable.
			MenuManager.Instance.OnMenuChanged += OnMenuChanged;
		}

		protected virtual void OnDestroy()
		{
			if (MenuManager.Instance != null) MenuManager.Instance.OnMenuChanged -= OnMenuChanged;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			HubEvents.OnMarketScrollLockActive += HubEvents_OnMarketScrollLockActive;
			HubEvents.OnMarketScrollLockUnactive += HubEvents_OnMarketScrollLockUnactive;
			
			if (ToggleGroup != null)
			{
				ToggleGroup.OnSelected += OnSelectedToggleGroup;
			}
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			HubEvents.OnMarketScrollLockActive -= HubEvents_OnMarketScrollLockActive;
			HubEvents.OnMarketScrollLockUnactive -= HubEvents_OnMarketScrollLockUnactive;
			
			if (ToggleGroup != null)
			{
				ToggleGroup.OnSelected -= OnSelectedToggleGroup;
			}
		}


		protected virtual void OnSelectedToggleGroup(int value)
		{
			var newInventoryType = (InventoryType)value;
			// Reselecting the current type does nothing; a new type reloads holdings and redraws
			// the rows.
			if (_inventoryType != newInventoryType)
			{
				_inventoryType = newInventoryType;
				_currentInventoryItems = Singleton<Account>.Instance.GetInventoryItem(_inventoryType);
				UpdateList(false);
			}
		}

		protected void OnMenuChanged(MenuInfo menuInfo)
		{
			if (menuInfo == null || menuInfo.Name == "Hub")
			{
				if (ToggleGroup != null)
				{
					ToggleGroup.SetSelection(0);
				}

				_resetAmount = true;
			}
		}

		/// <summary>
		/// Sets each existing basket entry to amount and fills empty slots with a new item whose
		/// Type is the slot index.
		/// </summary>
		protected virtual void SetAllInventoryItems(int amount = 0)
		{
			for (int i = 0; i < _inventoryItems.Length; i++)
			{
				if (_inventoryItems[i] != null)
				{
					_inventoryItems[i].Amount = amount;
				}
				else
				{
					var invItem = new InventoryItem();
					invItem.Type = (ItemType)i;
					_inventoryItems[i] = invItem;
				}
			}
		}

		protected override void MenuUpdate()
		{
			_marketTab = MenuData.GetMenuTab<MarketBuyTab>();

			if (ToggleGroup != null)
			{
				_inventoryType = (InventoryType)ToggleGroup.SelectedIndex;
			}

			_currentInventoryItems = Singleton<Account>.Instance.GetInventoryItem(_inventoryType);
			_maxShipCargo = Mathf.CeilToInt(Singleton<Account>.Instance.CalcUpgrade(UpgradeSlotType.Cargo));
			_maxShipInventory = Singleton<Account>.Instance.GetShipInventorySpace();
			_maxStackSize = _maxShipInventory * _maxShipCargo;

			if (ToggleGroup != null)
			{
				OnSelectedToggleGroup(ToggleGroup.SelectedIndex);
			}

			if (_marketTab != null)
			{
				// Skipped while a purchase holds the lock; OnClickBuy refreshes the list itself.
				if (!_lockUpdateList)
				{
					UpdateList(false);
				}
				
				// The current-item panel is shown only once the player's level reaches the tab's
				// minimum tier.
				MarketCurrentItem.SetActive(_marketTab.GetMinTier() <= MenuData.GetLevel());
			}
			else if (MarketCurrentItem != null)
			{
				MarketCurrentItem.SetActive(false);
			}
			
			_resetAmount = false;
		}

		protected virtual void Update()
		{
			if (_marketTab == null || MenuData == null)
			{
				return;
			}

			// Only limited-stack markets are refreshed here; UpdateTime returns an item's current
			// stock, which drives the row's stack and timer and, for the item on the panel, its
			// shop maximum.
			if (_marketTab.MarketType == MarketType.LimitedStackSize)
			{
				int listCount = _marketResourceItems.Count;
				for (int i = 0; i < listCount; i++)
				{
					var marketResourceItem = _marketResourceItems[i];

					if (marketResourceItem == null)
					{
						continue;
					}

					var marketItem = _marketTab.GetMarketItem(marketResourceItem.Stats.ItemType);

					if (marketItem == null)
					{
						continue;
					}

					var inventoryItem = _marketTab.UpdateTime(marketItem, _inventoryType);

					if (inventoryItem == null)
					{
						continue;
					}
					
					if (MarketCurrentItem.ItemType == marketResourceItem.Stats.ItemType)
					{
						MarketCurrentItem.SetMaxShopAmount(Mathf.RoundToInt(inventoryItem.Amount));
					}

					marketResourceItem.SetStackAmount(Mathf.RoundToInt(inventoryItem.Amount), true);
					marketResourceItem.SetBackGroundTimer(inventoryItem.NormalizedTime);
				}
			}
		}

		/// <summary>
		/// amount is a change, not a total: with a unit price of 12, +3 adds 3 to the entry and 36
		/// to _totalCost; slots are recounted in full, and the row updated is the selected one.
		/// </summary>
		protected virtual void OnItemChange(int amount, ItemType ItemType)
		{
			var inventoryItem = Array.Find(_inventoryItems, a => a.Type == ItemType);
			var itemStats = Array.Find(Singleton<Database>.Instance.GlobalStats.ItemStats, x => x.ItemType == ItemType);

			var marketItem = _marketTab.GetMarketItem(ItemType);
			var totalPrice = CalcItemPrice(itemStats, marketItem);

			inventoryItem.Amount += amount;
			_totalCost += totalPrice * amount;
			_totalItems += amount;
			_totalSlots = GetAvailableSlots();

			_marketResourceItems[_currentSelected].SetAddAmount(Mathf.RoundToInt(inventoryItem.Amount), false);

			UpdateBuyButton();
			UpdateShipTxt();
		}

		protected override void SetListdata(MarketResourceItem item, int index)
		{
			base.SetListdata(item, index);
			
			var itemStats = item.Stats;
			var marketItem = _marketTab.GetMarketItem(itemStats.ItemType);

			// The row is locked while the market item's LockedLvl is above the player's level.
			var stateType = marketItem.LockedLvl > MenuData.GetLevel() ? MarketResourceItem.StateType.Locked : MarketResourceItem.StateType.UnLocked;
			var totalPrice = CalcItemPrice(itemStats, marketItem);
			var ownedResourceAmount = Mathf.RoundToInt(InventoryBehaviour.GetInventoryAmount(_currentInventoryItems, itemStats.ItemType));
			var stackMaxSize = _marketTab.GetMaxStackSize(_inventoryType);
			var currentStackSize = _marketTab.GetCurrentStackSize(marketItem, _inventoryType);

			var itemAmount = Mathf.RoundToInt(Array.Find(_inventoryItems, x => x.Type == itemStats.ItemType).Amount);

			item.SetState(stateType);
			item.SetMaxAmount(stackMaxSize);
			item.SetCurrentPlayerAmount(ownedResourceAmount, true);
			item.SetAddAmount(itemAmount, true);
			item.SetPrice(totalPrice);
			item.SetStackAmount(currentStackSize, false);
		}

		protected override void OnSelect(int index, bool forceUpdate = false)
		{
			// Parsed as (same index and not forced) or no rows, so an empty list returns even when
			// forced.
			if (index == _currentSelected && !forceUpdate || _marketResourceItems.Count == 0)
			{
				return;
			}

			base.OnSelect(index, forceUpdate);

			var listItem = _marketResourceItems[index];
			var itemStats = listItem.Stats;
			var itemAsset = Singleton<Database>.Instance.GetItem(itemStats.ItemType);

			var marketItem = _marketTab.GetMarketItem(itemStats.ItemType);

			var totalPrice = CalcItemPrice(itemStats, marketItem);
			var ownedResourceAmount = Mathf.RoundToInt(InventoryBehaviour.GetInventoryAmount(_currentInventoryItems, itemStats.ItemType));

			// Inventory type 0 is capped by the account's WarehouseStackSize, any other type by
			// the ship capacity.
			var maxPlayerStackSize = _inventoryType == 0 ? Singleton<Account>.Instance.WarehouseStackSize.Property : _maxStackSize;
			var currentStackSize = _marketTab.GetCurrentStackSize(marketItem, _inventoryType);

			var itemAmount = Mathf.RoundToInt(Array.Find(_inventoryItems, x => x.Type == itemStats.ItemType).Amount);

			if (itemAsset != null)
			{
				MarketCurrentItem.SetIcon(itemAsset.Icon);
			}

			MarketCurrentItem.ItemType = itemStats.ItemType;
			MarketCurrentItem.SetPrice(totalPrice);
			MarketCurrentItem.SetName(itemAsset.Type);
			MarketCurrentItem.SetMaxPlayerAmount(maxPlayerStackSize);
			MarketCurrentItem.SetMaxShopAmount(currentStackSize);
			MarketCurrentItem.SetOwnedAmount(ownedResourceAmount);
			MarketCurrentItem.Amount = itemAmount;
		}

		protected virtual int CalcItemPrice(ItemStats itemStats, MarketBuyTab.MarketItem marketItem)
		{
			// Unit price is BuyPrice × item multiplier × overall multiplier, rounded, e.g. 10 ×
			// 1.5 × 1.2 = 18; with a factioned settlement the tab's affinity factor also applies,
			// e.g. 0.9 gives 16.2, rounded to 16.
			if (_settlementAddon == null || _settlementAddon.Faction == FactionType.None)
			{
				return Mathf.RoundToInt(itemStats.BuyPrice * marketItem.Multiplier * _marketTab.OverallMultiplier);
			}
			
			return Mathf.RoundToInt(itemStats.BuyPrice * marketItem.Multiplier * _marketTab.GetAffinity(NationsManager.GetAffinity(_settlementAddon.Faction, 0.5f)) * _marketTab.OverallMultiplier);
		}

		/// <summary>
		/// Rebuilds the totals from scratch, clamping each basket amount to the room left in that
		/// item's stack.
		/// </summary>
		protected virtual void CalcAllAmounts()
		{
			_totalSlots = 0;
			_totalItems = 0;
			_totalCost = 0;

			for (int i = 0; i < _marketResourceItems.Count; i++)
			{
				var item = _marketResourceItems[i];
				var itemStats = item.Stats;
				var itemAsset = Singleton<Database>.Instance.GetItem(itemStats.ItemType);
				var ownedResourceAmount = Mathf.RoundToInt(InventoryBehaviour.GetInventoryAmount(_currentInventoryItems, item.Stats.ItemType));
				var inventoryItem = Array.Find(_inventoryItems, a => a.Type == item.Stats.ItemType);
				var marketItem = _marketTab.GetMarketItem(item.Stats.ItemType);

				int maxStackSize = _marketTab.GetMaxStackSize(_inventoryType);
				int totalPrice = CalcItemPrice(itemStats, marketItem);

				if (inventoryItem != null)
				{
					// With a max stack of 100, 80 owned and 30 in the basket, the basket drops to
					// 20, _totalItems gains 100 and the cost counts 20 units.
					inventoryItem.Amount = Mathf.Clamp(inventoryItem.Amount, 0, Mathf.Max(maxStackSize - ownedResourceAmount, 0));
					int amount = Mathf.RoundToInt(inventoryItem.Amount + ownedResourceAmount);
					_totalItems += amount;
					_totalSlots += CalcTotalSlots(amount);
					_totalCost += Mathf.RoundToInt(inventoryItem.Amount * totalPrice);
				}
			}
		}

		protected virtual int CalcTotalSlots(int value)
		{
			// Equals ceil(value / cargo) because _maxStackSize is space × cargo: 30 items with
			// cargo 25 use ceil(1.2) = 2 slots.
			return Mathf.CeilToInt((float)value / (float)_maxStackSize * _maxShipInventory);
		}

		protected override void UpdateList(bool forceUnlock = false)
		{
			if (_resetAmount)
			{
				SetAllInventoryItems();
			}

			// Totals are recomputed before the rows are rebuilt, so the rows show the clamped
			// basket amounts.
			CalcAllAmounts();
			base.UpdateList(forceUnlock);
			UpdateBuyButton();
			UpdateShipTxt();
		}

		protected virtual void UpdateBuyButton()
		{
			if (BuyButton != null)
			{
				if (_inventoryType == InventoryType.ShipInventory)
				{
					// The ship inventory also needs the item and slot totals within capacity;
					// other inventories only need something in the basket.
					BuyButton.Interactable = _totalCost > 0 && _totalItems <= _maxStackSize && _totalSlots <= _maxShipInventory;
				}
				else
				{
					BuyButton.Interactable = _totalCost > 0;
				}

				if (BuyButton.Text != null)
				{
					BuyButton.Text.text = _totalCost.ToString();
				}
			}
		}

		protected virtual void OnClickBuy()
		{
			// Held until the end whether or not the payment succeeds, and the market tab is saved
			// in both cases.
			_lockUpdateList = true;

			if (Singleton<Account>.Instance.HardCurrencyProperty.PurchaseItem(_totalCost, BuyButton.transform.position, "Market"))
			{
				if (OnBuyItems != null)
				{
					OnBuyItems(_totalCost, _inventoryItems);
				}

				for (int i = 0; i < _inventoryItems.Length; i++)
				{
					if(_inventoryItems[i].Amount == 0)
					{
						continue;
					}

					// Labelled by type and size bucket, e.g. 30 units get " <50".
					AnalyticsManager.CreateEvent("Bought Produce", _inventoryItems[i].Type.ToString() + GetNumberCategory(_inventoryItems[i].Amount));
					Singleton<Account>.Instance.AddInventoryItem(_inventoryType, _inventoryItems[i]);
					// Market stock falls by the bought amount before the entry is zeroed.
					_marketTab.SetItemStackAmount(_marketTab.GetMarketItem(_inventoryItems[i].Type), -Mathf.RoundToInt(_inventoryItems[i].Amount));
					_inventoryItems[i].Amount = 0;
				}

				// With the reset flag set, UpdateList zeroes the basket and redraws; the flag is
				// cleared again afterwards.
				_resetAmount = true;
				UpdateList(false);
				_resetAmount = false;
			}

			_marketTab.Save();
			_lockUpdateList = false;
		}

		
		/// <summary>
		/// Sums the slots used by basket plus owned amount over every item type.
		/// </summary>
		protected virtual int GetAvailableSlots()
		{
			int sum = 0;

			foreach (var item in _inventoryItems)
			{
				var ownedResourceAmount = Mathf.RoundToInt(InventoryBehaviour.GetInventoryAmount(_currentInventoryItems, item.Type));

				sum += CalcTotalSlots(Mathf.RoundToInt(item.Amount + ownedResourceAmount));
			}

			return sum;
		}

		protected virtual void UpdateShipTxt()
		{
			if (ShipHoldImage != null)
			{
				ShipHoldImage.gameObject.SetActive(_inventoryType == InventoryType.ShipInventory);
				// 150 of 200 items fills the bar to 0.75; above capacity it turns FullColor.
				ShipHoldImage.fillAmount = (float)_totalItems / (float)_maxStackSize;
				ShipHoldImage.color = _totalItems <= _maxStackSize ? NormalColor : FullColor;
			}

			if (ShipHold != null)
			{
				ShipHold.text = _totalItems + "/" + _maxStackSize;
			}

			if (ShipSlotsImage != null)
			{
				ShipSlotsImage.gameObject.SetActive(_inventoryType == InventoryType.ShipInventory);
				ShipSlotsImage.fillAmount = (float)_totalSlots / (float)_maxShipInventory;
				ShipSlotsImage.color = _totalSlots <= _maxShipInventory ? NormalColor : FullColor;
			}

			if (ShipSlots != null)
			{
				ShipSlots.text = _totalSlots + "/" + _maxShipInventory;
			}
		}

		#region Events


		public virtual void HubEvents_OnMarketScrollLockUnactive()
		{
			if (Scroll != null)
			{
				Scroll.enabled = true;
			}
		}

		public virtual void HubEvents_OnMarketScrollLockActive()
		{
			if (Scroll != null)
			{
				Scroll.enabled = false;
			}
		}
		#endregion
		/// <summary>
		/// Buckets by the first upper bound the amount is below; 200 and more fall in "&gt; 200".
		/// </summary>
		private string GetNumberCategory(float amount)
		{
			if (amount < 10)
			{
				return " <10";
			}
			else if (amount < 25)
			{
				return " <25";
			}
			else if (amount < 50)
			{
				return " <50";
			}
			else if (amount < 75)
			{
				return " <75";
			}
			else if (amount < 100)
			{
				return " <100";
			}
			else if (amount < 150)
			{
				return " <150";
			}
			else if (amount < 200)
			{
				return " <200";
			}
			else
			{
				return "> 200";
			}
		}
	}
}
