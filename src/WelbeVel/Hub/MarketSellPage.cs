/*
 * Sell side of the market, reusing the buy page's list; here each row's staged amount is how much
 * of an item the player means to sell. MenuUpdate reads the chosen inventory and the ship limits,
 * then rebuilds the list. OnItemChange and CalcAllAmounts keep _totalCost (the payout),
 * _totalItems and _totalSlots (what stays behind) in step with the staged amounts. UpdateBuyButton
 * and UpdateShipTxt display those totals. OnClickBuy completes the sale: it pays out, removes the
 * items, adjusts the market stacks, saves and resets the staged amounts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.Hub
{
    public class MarketSellPage : MarketBuyPage
    {
        /// <summary>
        /// Raised in OnClickBuy with the total payout, before the currency is added.
        /// </summary>
        public static Action<int> OnSellItems;

        /// <summary>
        /// Kept alongside the sell tab so that both tabs' market items can be looked up by item
        /// type.
        /// </summary>
        protected MarketBuyTab _marketBuyTab;

        protected override void MenuUpdate()
        {
            _marketTab = MenuData.GetMenuTab<MarketSellTab>();
            _marketBuyTab = MenuData.GetMenuTab<MarketBuyTab>();

            if (ToggleGroup != null)
            {
                // The selected toggle index is cast straight to InventoryType, so the toggle order
                // must match the enum order.
                _inventoryType = (InventoryType)ToggleGroup.SelectedIndex;
            }

            // The inventory is read fresh on every update, so the totals follow account changes.
            _currentInventoryItems = Account.Instance.GetInventoryItem(_inventoryType);
            _maxShipCargo = Mathf.CeilToInt(Account.Instance.CalcUpgrade(UpgradeSlotType.Cargo));
            _maxShipInventory = Account.Instance.GetShipInventorySpace();
            // Hold capacity is slots times cargo per slot; for example, 8 slots at 50 cargo gives
            // 400.
            _maxStackSize = _maxShipInventory * _maxShipCargo;

            if (ToggleGroup != null)
            {
                OnSelectedToggleGroup(ToggleGroup.SelectedIndex);
            }

            // Skipped while OnClickBuy has _lockUpdateList set. A menu update raised mid-sale then
            // re-reads the data without rebuilding the list, and OnClickBuy rebuilds the list
            // itself at the end.
            if (_marketTab != null && !_lockUpdateList)
            {
                UpdateList(true);
            }

            _resetAmount = false;
        }

        protected override void OnItemChange(int amount, ItemType ItemType)
        {
            // amount is the change in the staged sale amount. Selling 3 more at a price of 20 adds
            // 60 to _totalCost and takes 3 off _totalItems, the units that remain.
            InventoryItem inventoryItem = Array.Find(_inventoryItems, a => a.Type == ItemType);
            ItemStats itemStats = Array.Find(Database.Instance.GlobalStats.ItemStats, x => x.ItemType == ItemType);
            MarketBuyTab.MarketItem marketItem = _marketTab.GetMarketItem(ItemType);
            int itemPrice = CalcItemPrice(itemStats, marketItem);

            inventoryItem.Amount += amount;
            _totalCost += itemPrice * amount;
            _totalItems -= amount;
            _totalSlots = GetAvailableSlots();
            // The selected row's add amount follows the new staged amount, and slots are recounted
            // across all items from the remaining amounts.
            _marketResourceItems[_currentSelected].SetAddAmount(Mathf.RoundToInt(inventoryItem.Amount), false);
            UpdateBuyButton();
            UpdateShipTxt();
        }

        protected override void SetListdata(MarketResourceItem item, int index)
        {
            ItemStats itemStats = item.Stats;
            MarketBuyTab.MarketItem marketItem = _marketTab.GetMarketItem(itemStats.ItemType);
            MarketBuyTab.MarketItem marketCatItem = _marketBuyTab.GetMarketItem(itemStats.ItemType);
            // A row is locked only in a limited-stack market when the player's level is below the
            // item's lock level; otherwise it is unlocked.
            MarketResourceItem.StateType stateType = marketItem.LockedLvl > MenuData.GetLevel() && _marketTab.MarketType == MarketType.LimitedStackSize ? MarketResourceItem.StateType.Locked : MarketResourceItem.StateType.UnLocked;
            int itemPrice = CalcItemPrice(itemStats, marketItem);
            int currentInventoryAmount = Mathf.RoundToInt(InventoryBehaviour.GetInventoryAmount(_currentInventoryItems, itemStats.ItemType));
            int currentStackAmount = _marketTab.GetMaxStackSize(_inventoryType);
            InventoryItem inventoryItem = Array.Find(_inventoryItems, x => x.Type == itemStats.ItemType);
            // The row's add amount shows the staged sale amount, rounded to a whole number.
            int addAmount = Mathf.RoundToInt(inventoryItem.Amount);

            item.SetState(stateType);
            item.SetMaxAmount(currentStackAmount);
            item.SetCurrentPlayerAmount(currentInventoryAmount, true);
            item.SetStackAmount(currentStackAmount, false);
            item.SetAddAmount(addAmount, true);
            item.SetPrice(itemPrice);
        }

        protected override int CalcItemPrice(ItemStats itemStats, MarketBuyTab.MarketItem marketItem)
        {
            // With no settlement, or a faction of None, the price ignores affinity. For example,
            // BuyPrice 100 with an item multiplier of 1.2 and an overall multiplier of 0.5 gives
            // 60.
            if (_settlementAddon == null || _settlementAddon.Faction == FactionType.None)
            {
                return Mathf.RoundToInt(itemStats.BuyPrice * marketItem.Multiplier * _marketTab.OverallMultiplier);
            }

            // Otherwise the faction affinity (read with 0.5 as the second argument) is turned into
            // 1 minus that value and passed through the tab's GetAffinity as an extra factor.
            return Mathf.RoundToInt(itemStats.BuyPrice * marketItem.Multiplier * _marketTab.GetAffinity(1 + -Quests.NationsManager.GetAffinity(_settlementAddon.Faction, 0.5f)) * _marketTab.OverallMultiplier);
        }

        protected override void OnSelect(int index, bool forceUpdate = false)
        {
            // && binds tighter than ||, so this returns when the same row is picked again without
            // forceUpdate, or when the list is empty.
            if (index == _currentSelected && !forceUpdate || _marketResourceItems.Count == 0)
            {
                return;
            }

            // The previous row goes back to UnLocked only when a different row is picked; picking
            // the same row again keeps it Selected.
            if (_currentSelected > -1 && _currentSelected != index)
            {
                _marketResourceItems[_currentSelected].SetState(MarketResourceItem.StateType.UnLocked);
            }

            _marketResourceItems[index].SetState(MarketResourceItem.StateType.Selected);

            _currentSelected = index;
            MarketResourceItem marketResourceItem = _marketResourceItems[index];
            ItemStats itemStats = marketResourceItem.Stats;
            Database.Item item = Database.Instance.GetItem(itemStats.ItemType);
            MarketBuyTab.MarketItem marketItem = _marketTab.GetMarketItem(itemStats.ItemType);
            MarketBuyTab.MarketItem marketCatItem = _marketBuyTab.GetMarketItem(itemStats.ItemType);
            int itemPrice = CalcItemPrice(itemStats, marketItem);
            int currentInventoryAmount = Mathf.RoundToInt(InventoryBehaviour.GetInventoryAmount(_currentInventoryItems, itemStats.ItemType));
            int currentStackAmount = _marketTab.GetCurrentStackSize(marketItem, _inventoryType);
            InventoryItem inventoryItem = Array.Find(_inventoryItems, x => x.Type == itemStats.ItemType);
            int currentShipAmount = Mathf.RoundToInt(inventoryItem.Amount);

            if (item != null)
            {
                MarketCurrentItem.SetIcon(item.Icon);
            }

            MarketCurrentItem.ItemType = itemStats.ItemType;
            MarketCurrentItem.SetPrice(itemPrice);
            MarketCurrentItem.SetName(item.Type);
            // The current item starts from the staged sale amount, with an owned amount of zero
            // and limits taken from the player's inventory and the market stack.
            MarketCurrentItem.SetMaxPlayerAmount(currentInventoryAmount);
            MarketCurrentItem.SetMaxShopAmount(currentStackAmount);
            MarketCurrentItem.SetOwnedAmount(0);
            MarketCurrentItem.Amount = currentShipAmount;
        }

        protected override void OnClickBuy()
        {
            // Set first so that list rebuilds from menu updates are held off until every item has
            // been processed.
            _lockUpdateList = true;

            OnSellItems?.Invoke(_totalCost);
            Account.Instance.HardCurrencyProperty.AddCurrency(_totalCost, BuyButton.transform.position);

            for (int i = 0; i < _inventoryItems.Length; i++)
            {
                InventoryItem inventoryItem = _inventoryItems[i];
                float currentInventoryAmount = InventoryBehaviour.GetInventoryAmount(_currentInventoryItems, inventoryItem.Type);

                // The analytics event fires when staged plus owned is positive, and it is bucketed
                // by the staged amount; for example, 30 gives " <50".
                if (inventoryItem.Amount + currentInventoryAmount > 0)
                {
                    Analytics.AnalyticsManager.CreateEvent("Sell Produce", _inventoryItems[i].Type + GetNumberCategory(Mathf.RoundToInt(Mathf.Abs(inventoryItem.Amount))));
                }

                // Remove items from inventory
                int sellAmount = Mathf.RoundToInt(Mathf.Abs(inventoryItem.Amount));

                // Abs and rounding mean a staged 2.6 removes 3 items, and nothing is deducted for
                // zero. The last argument tells DeductInventoryItem whether the ship inventory is
                // the one being changed.
                if (sellAmount > 0)
                {
                    InventoryBehaviour.DeductInventoryItem(_currentInventoryItems, inventoryItem.Type, sellAmount, _inventoryType == InventoryType.ShipInventory);
                }

                // The market stack for this item receives the negated, rounded staged amount,
                // before the staged amount is zeroed below.
                _marketTab.SetItemStackAmount(_marketTab.GetMarketItem(_inventoryItems[i].Type), -Mathf.RoundToInt(_inventoryItems[i].Amount));
                // Reset Inventory
                inventoryItem.Amount = 0;
            }

            // Save Changes
            _marketTab.Save();
            // Raised before the rebuild and left set until the next MenuUpdate clears it.
            _resetAmount = true;
            UpdateList(true);

            _lockUpdateList = false;
        }

        protected override int GetAvailableSlots()
        {
            int slots = 0;
            foreach (InventoryItem inventoryItem in _inventoryItems)
            {
                int currentInventoryAmount = Mathf.RoundToInt(InventoryBehaviour.GetInventoryAmount(_currentInventoryItems, inventoryItem.Type));
                // Each item adds the slots needed for what remains after the sale, owned minus
                // staged, rounded up.
                slots += CalcTotalSlots(Mathf.CeilToInt(currentInventoryAmount - inventoryItem.Amount));
            }

            return slots;
        }

        protected override void UpdateBuyButton()
        {
            if (BuyButton != null)
            {
                // The button is enabled only when the sale would pay something, and its label
                // shows the payout.
                BuyButton.Interactable = _totalCost > 0;

                if (BuyButton.Text != null)
                {
                    BuyButton.Text.text = _totalCost.ToString();
                }
            }
        }

        protected override void CalcAllAmounts()
        {
            _totalSlots = 0;
            _totalItems = 0;
            _totalCost = 0;

            for (int i = 0; i < _marketResourceItems.Count; i++)
            {
                MarketResourceItem item = _marketResourceItems[i];
                ItemStats itemStats = item.Stats;
                Database.Item dbitem = Database.Instance.GetItem(itemStats.ItemType);

                int currentInventoryAmount = Mathf.RoundToInt(InventoryBehaviour.GetInventoryAmount(_currentInventoryItems, item.Stats.ItemType));
                InventoryItem inventoryItem = Array.Find(_inventoryItems, a => a.Type == item.Stats.ItemType);
                MarketBuyTab.MarketItem marketItem = _marketTab.GetMarketItem(item.Stats.ItemType);
                int itemPrice = CalcItemPrice(itemStats, marketItem);

                // A row with no matching staged entry adds nothing to the totals.
                if (inventoryItem != null)
                {
                    // Staged amounts are clamped between zero and the amount owned. For example,
                    // staging 12 with 10 owned becomes 10, which leaves 0 remaining and a payout
                    // of 10 times the price.
                    inventoryItem.Amount = Mathf.Clamp(inventoryItem.Amount, 0, Mathf.Max(currentInventoryAmount, 0));
                    int diffAmount = Mathf.RoundToInt(currentInventoryAmount - inventoryItem.Amount);
                    _totalItems += diffAmount;
                    _totalSlots += CalcTotalSlots(Mathf.CeilToInt(currentInventoryAmount - inventoryItem.Amount));
                    _totalCost += Mathf.RoundToInt(inventoryItem.Amount * itemPrice);
                }
            }
        }

        protected override void UpdateShipTxt()
        {
            if (ShipHoldImage != null)
            {
                ShipHoldImage.gameObject.SetActive(_inventoryType == InventoryType.ShipInventory);
                // The fill is remaining items over capacity, so 300 of 400 gives 0.75; past
                // capacity the bar turns FullColor. Both bars show only for the ship inventory.
                ShipHoldImage.fillAmount = _totalItems / (float)_maxStackSize;
                ShipHoldImage.color = _totalItems <= _maxStackSize ? NormalColor : FullColor;
            }

            if (ShipHold != null)
            {
                ShipHold.text = _totalItems + "/" + _maxStackSize;
            }

            if (ShipSlotsImage != null)
            {
                ShipSlotsImage.gameObject.SetActive(_inventoryType == InventoryType.ShipInventory);
                ShipSlotsImage.fillAmount = _totalSlots / (float)_maxShipInventory;
                ShipSlotsImage.color = _totalSlots <= _maxShipInventory ? NormalColor : FullColor;
            }

            if (ShipSlots != null)
            {
                ShipSlots.text = _totalSlots + "/" + _maxShipInventory;
            }
        }

        private string GetNumberCategory(float amount)
        {
            // These buckets label the sell analytics. Each upper bound is exclusive, so exactly
            // 200 and above fall into "> 200".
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

            return "> 200";
        }

        public override void HubEvents_OnMarketScrollLockUnactive()
        {
            // Scrolling comes back when the market scroll lock is lifted; the handler below turns
            // it off while the lock is active.
            if (Scroll != null)
            {
                Scroll.enabled = true;
            }
        }

        public override void HubEvents_OnMarketScrollLockActive()
        {
            if (Scroll != null)
            {
                Scroll.enabled = false;
            }
        }
    }
}
