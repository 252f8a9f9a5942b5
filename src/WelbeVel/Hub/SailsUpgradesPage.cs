/*
 * Shop list for sail upgrades, with each row filled from the database's sail upgrade list. Rows
 * that need a treasure not yet collected are hidden. The selected upgrade is kept on the account
 * rather than in a ship's save data. Buying spends hard currency, unlocks and selects the upgrade,
 * and saves the unlock list under its own key. Selecting only changes the account's current
 * upgrade and raises HubEvents.SailsSelected.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.Hub
{
    public class SailsUpgradesPage : BuySelectListPage<SailsModifiere>
    {
        protected GaragePlayer _garagePlayer;
        protected GlobalStats _globalStats;
        public UpgradeListItem UpgradeListItem;

        /// <summary>
        /// Holds the name of the last row filled in; it is used as the purchase and analytics
        /// label.
        /// </summary>
        private string item = string.Empty;

        protected override BuySelectListItem ListItemPrefab
        {
            get { return UpgradeListItem; }
        }

        protected override List<SailsModifiere> ShopList
        {
            get { return Database.Instance.SailsUpgrades; }
        }

        public override string SaveID
        {
            get { return "SailUpgrades"; }
        }

        protected override void Init()
        {
            // Global stats and the saved unlocks are loaded before the base Init, which PageBase
            // calls once when menu data is first set.
            _globalStats = Database.Instance.GlobalStats;
            Load();
            base.Init();
        }

        protected override void MenuUpdate()
        {
            _garagePlayer = ((Garage.GarageMenu)Garage.ItemSelect<GaragePlayer>.GetInstance("Shop")).GetItem(Account.Instance.CurrentShipId.Property);
            base.MenuUpdate();
        }

        protected override void SetListdata(BuySelectListItem ListItem, SailsModifiere ShopItem, int index)
        {
            UpgradeListItem sailsListItem = (UpgradeListItem)ListItem;

            if (ShopItem.TreasureRequirement)
            {
                // A treasure-locked row stays hidden while its treasure ID is missing from the
                // account's collected list, and the early return skips filling it.
                if (Account.Instance.CollectedTreasures.Property.FindIndex(x => x == ShopItem.TreasureID) == -1)
                {
                    sailsListItem.gameObject.SetActive(false);
                    return;
                }
            }

            item = ShopItem.name;
            sailsListItem.SetName(ShopItem.Name);
            sailsListItem.SetDescription(ShopItem.Description);
            sailsListItem.SetItemDescription(ShopItem.Boost);
            sailsListItem.SetIcon(ShopItem.Icon);

            ListItem.Select = false;

            // Selection follows the account's current sail upgrade ID, not the ship's save data.
            if (Account.Instance.CurrentSailUpgradeId.Property == ShopItem.ID)
            {
                ListItem.Select = true;
                ListItem.SetButtonState(ActiveType.Select);
            }
            else if (_unLockedItem.Contains(ShopItem.ID) || ShopItem.ID == "Default")
            {
                ListItem.SetButtonState(ActiveType.Select);
            }
            else if (ShopItem.ShopLvlRequired > MenuData.GetLevel())
            {
                // A level-locked row shows ShopLvlRequired plus one. Otherwise the price is the
                // item price times SailsUpgradeMaxPrice, rounded; for example, 0.25 times 2000
                // gives 500.
                ListItem.SetLevel(ShopItem.ShopLvlRequired + 1);
                ListItem.SetButtonState(ActiveType.LevelRequired);
            }
            else
            {
                ListItem.SetPrice(Mathf.RoundToInt(ShopItem.Price * _globalStats.SailsUpgradeMaxPrice));
                ListItem.SetButtonState(ActiveType.Buy);
            }
        }

        protected override void OnClickSelect(int index, BuySelectListItem listItem)
        {
            Account.Instance.CurrentSailUpgradeId.Property = ShopList[index].ID;
            UpdateList();
            HubEvents.SailsSelected();
        }

        protected override void OnClickBuy(int index, BuySelectListItem listItem)
        {
            string ID = ShopList[index].ID;

            // PurchaseItem decides the sale. If it returns false nothing changes; on success the
            // ID is added once, selected, redrawn and saved.
            if (Account.Instance.HardCurrencyProperty.PurchaseItem(listItem.price, listItem.BuyButton.transform.position, item))
            {
                _listItem[index].SetButtonState(ActiveType.Select);

                if (!_unLockedItem.Contains(ID))
                {
                    _unLockedItem.Add(ID);
                }

                Account.Instance.CurrentSailUpgradeId.Property = ShopList[index].ID;
                UpdateList();
                Save();

                Analytics.AnalyticsManager.CreateEvent("Bought Sails", item);
            }
        }

        protected override void OnLevelRequired(int index, BuySelectListItem listItem)
        {
            // A level-locked row sends the player to the upgrade page instead of buying.
            HubEvents.OpenUpgradePage();
        }
    }
}
