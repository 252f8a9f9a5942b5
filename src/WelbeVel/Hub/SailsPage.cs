/*
 * Sail shop page built on the flags page. It fills each row from the sails list and marks the
 * current ship's sail as selected. Other rows show as unlocked, level-locked or buyable, priced
 * from the flag category's unlock info. Selecting a row writes the sail ID to the ship's save data
 * and saves it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.Hub
{
    public class SailsPage : FlagsPage
    {
        protected override BuySelectListItem ListItemPrefab
        {
            get { return this.ListItem; }
        }

        protected override List<Database.Flag> ShopList
        {
            get { return Database.Instance.Sails; }
        }
        
        public override string SaveID
        {
            get { return "SailsUnlocks";}
        }

        protected override void MenuUpdate()
        {
            // Finds the garage entry for the current ship through the shop's GarageMenu. The base
            // update runs only when a FlagsTab is present.
            _garagePlayer = ((Garage.GarageMenu)Garage.ItemSelect<GaragePlayer>.GetInstance("Shop")).GetItem(Account.Instance.CurrentShipId.Property);
            _flagsTab = MenuData.GetMenuTab<FlagsTab>();

            if (_flagsTab != null)
            {
                base.MenuUpdate();
            }
        }

        protected override void SetListdata(BuySelectListItem ListItem, Database.Flag ShopItem, int index)
        {
            FlagListItem sailsListItem = (FlagListItem)ListItem;
            sailsListItem.FlagIconImage.sprite = ShopItem.Icon;

            // The outline and shadow are added once per icon; the Outline check stops repeated
            // calls from stacking effects.
            if (ShopItem.HasMenuOutline && ((FlagListItem)ListItem).FlagIconImage.GetComponent<UnityEngine.UI.Outline>() == null)
            {
                UnityEngine.UI.Outline tempOutline = sailsListItem.FlagIconImage.gameObject.AddComponent<UnityEngine.UI.Outline>();
                UnityEngine.UI.Shadow tempShadow = sailsListItem.FlagIconImage.gameObject.AddComponent<UnityEngine.UI.Shadow>();
                tempOutline.effectColor = tempShadow.effectColor = new Color(0.152f, 0.0667f, 0.0275f, 0.6275f);
                tempOutline.effectDistance = tempShadow.effectDistance = new Vector2(1, -1);
            }

            item = ShopItem.ID;
            ListItem.Select = false;

            if (_garagePlayer == null)
            {
                Debug.Log("_garagePlayer is null!");
                return;
            }

            // A row is selected when it matches the ship's SailId, or when no sail is saved and
            // its index is the default one.
            if (_garagePlayer.ShipSaveStats.SailId == ShopItem.ID || (string.IsNullOrEmpty(_garagePlayer.ShipSaveStats.SailId) && _defaultSeltect == index))
            {
                ListItem.Select = true;
                ListItem.SetButtonState(ActiveType.Select);
            }
            else if (_unLockedItem.Contains(ShopItem.ID) || ShopItem.ID == "Default")
            {
                // Unlocked sails, and the sail with ID Default, can be picked without buying.
                ListItem.SetButtonState(ActiveType.Select);
            }
            else
            {
                FlagsTab.UnlockInfo unLockInfo = _flagsTab.GetFlagUnlockInfo(ShopItem.FlagCat);

                // A level-locked row shows LockedLevel plus one, so locked level 4 shows 5.
                // Otherwise the price is the category price times SailsMaxPrice; for example, 0.5
                // times 1000 gives 500.
                if (unLockInfo.LockedLevel > MenuData.GetLevel())
                {
                    ListItem.SetLevel(unLockInfo.LockedLevel + 1);
                    ListItem.SetButtonState(ActiveType.LevelRequired);
                }
                else
                {
                    ListItem.SetPrice(Mathf.RoundToInt(unLockInfo.Price * _globalStats.SailsMaxPrice));
                    ListItem.SetButtonState(ActiveType.Buy);
                }
            }
        }

        protected override void OnClickSelect(int index, BuySelectListItem listItem)
        {
            // Uses the _garagePlayer found in the last MenuUpdate; the redraw then moves the
            // selected mark to this row.
            _garagePlayer.ShipSaveStats.SailId = ShopList[index].ID;
            _garagePlayer.Save();
            UpdateList();

            Analytics.AnalyticsManager.CreateEvent("Set Flags/Sails Customization", item);
        }
    }
}
