using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Hub;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;

namespace WelbeVel.Garage
{
    /// <summary>
    /// The shipyard: one GaragePlayer per Database ship marked ShopItem, browsed with the
    /// ItemSelect buttons. BuyItem charges the shown ship's price (GlobalStats.CombinedPurchaseCost
    /// times PurchaseCost) and unlocks and saves it; SelectItem makes an owned ship the account's
    /// current ship. Registered under its ID ("Shop") for ItemSelect.GetInstance.
    /// </summary>
    public class GarageMenu : ItemSelect<GaragePlayer>, IMenuData
    {
        [Header("Shipyard")]
        public GaragePlayer ShipPrefab;
        public HubMenuUpgrade HubMenuUpgrade;
        /// <summary>
        /// Set by the tutorial: a ship's level requirement does not stop the purchase.
        /// </summary>
        public bool IsTutorial;

        public Action<GaragePlayer> OnItemPurchased;

        protected MenuBaseData _menuData;

        public MenuBaseData MenuData
        {
            get { return _menuData; }
            set
            {
                _menuData = value;
                if (HubMenuUpgrade != null) HubMenuUpgrade.MenuData = value;
            }
        }

        public ShipyardTab ShipyardData
        {
            get { return _menuData != null ? _menuData.GetMenuTab<ShipyardTab>() : null; }
        }

        public string CurrentShipId
        {
            get { return CurrentItem != null ? CurrentItem.ShipID : string.Empty; }
        }

        /// <summary>
        /// Starts on the account's current ship.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (Items != null && _currentItemIndex < 0)
            {
                int current = Items.FindIndex(x => x.ShipID == Account.Instance.CurrentShipId.Property);
                _currentItemIndex = Mathf.Max(current, 0);
            }
        }

        protected override List<GaragePlayer> SpawnShopItems()
        {
            base.SpawnShopItems();
            List<GaragePlayer> items = new List<GaragePlayer>();
            foreach (Database.Ship ship in Singleton<Database>.Instance.Ships)
            {
                if (ship == null || !ship.ShopItem) continue;

                Transform parent = ItemParent != null ? ItemParent : transform;
                GaragePlayer item = ShipPrefab != null ? Instantiate(ShipPrefab, parent) : new GameObject(ship.ID).AddComponent<GaragePlayer>();
                item.gameObject.name = ship.ID;
                if (ShipPrefab == null) item.transform.SetParent(parent, false);
                item.SpawnShip(ship.ID);
                // Showing a ship reloads its stats: the account reads the sailing ship's stats from the shown one,
                // so upgrades made here count at once.
                item.OnShipStatsChanged += () => { if (item.ShipID == Account.Instance.CurrentShipId.Property) Account.Instance.CurrentShipSaveData = item.ShipSaveStats; };
                item.gameObject.SetActive(false);
                items.Add(item);
            }
            return items;
        }

        /// <summary>
        /// The shown ship is selected in the preview (built on first show, sails lowered) before the
        /// change is announced; the one left is deselected.
        /// </summary>
        protected override void ShowItem(int index)
        {
            if (Items != null && Items.Count > 0) index = Mathf.Clamp(index, 0, Items.Count - 1);
            if (_currentItemIndex != index) SelectItem(_currentItemIndex, false, false);
            SelectItem(index, true, true);
            base.ShowItem(index);
        }

        public GaragePlayer GetItem(string shipId)
        {
            return Items != null ? Items.Find(x => x.ShipID == shipId) : null;
        }

        /// <summary>
        /// Shows the ship at index and, when it is owned (unlocked, or its IAP product bought),
        /// makes it the account's current ship.
        /// </summary>
        public void SelectItem(int index)
        {
            if (Items == null || Items.Count == 0) return;
            index = Mathf.Clamp(index, 0, Items.Count - 1);
            if (index != _currentItemIndex) ShowItem(index);

            GaragePlayer item = Items[index];
            if (!IsOwned(item)) return;

            Account account = Account.Instance;
            account.CurrentPlayerShipData = item.PlayerShipData;
            account.CurrentShipSaveData = item.ShipSaveStats;
            account.UpdateStats();
            account.CurrentShipId.Property = item.ShipID;
            ItemChanged();
        }

        /// <summary>
        /// Buys the shown ship when its unlock type allows it and the account can pay; nothing
        /// changes otherwise.
        /// </summary>
        public void BuyItem(CurrencyType currencyType, Vector3 position)
        {
            GaragePlayer item = CurrentItem;
            if (item == null || item.PlayerShipData == null || item.ShipSaveStats == null || IsOwned(item) || !CanBuy(item)) return;

            int price = Mathf.RoundToInt(Singleton<Database>.Instance.GlobalStats.CombinedPurchaseCost * item.PlayerShipData.PurchaseCost);
            if (!Account.Instance.PurchaseItem(price, currencyType, position)) return;

            item.ShipSaveStats.Unlocked = true;
            item.Save();
            HubEvents.UnlockShip(item.ShipID);
            ItemPurchased(Items.IndexOf(item));
        }

        /// <summary>
        /// Announces that the ship at index became owned (bought here, by IAP or as a reward); its
        /// saved stats are read again first.
        /// </summary>
        public void ItemPurchased(int index)
        {
            if (Items == null || index < 0 || index >= Items.Count) return;
            Items[index].Load();
            if (OnItemPurchased != null) OnItemPurchased(Items[index]);
            if (Items[index] == CurrentItem) ItemChanged();
        }

        protected bool CanBuy(GaragePlayer item)
        {
            switch (item.PlayerShipData.UnlockType)
            {
                case UnlockType.None:
                    return true;
                case UnlockType.LevelRequired:
                    return IsTutorial || (_menuData != null && _menuData.GetLevel() >= item.PlayerShipData.LevelRequired);
                case UnlockType.TreasureRequired:
                    return item.TreasureRequirementMet();
            }
            return false;
        }

        protected bool IsOwned(GaragePlayer item)
        {
            if (item.ShipSaveStats != null && item.ShipSaveStats.Unlocked) return true;
            IAPProduct product = item.PlayerShipData != null ? Singleton<IAPManager>.Instance.GetProduct(item.PlayerShipData.IAPId) : null;
            return product != null && product.IsPurchased;
        }
    }
}
