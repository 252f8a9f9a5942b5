/*
 * Lets the player cycle through the flags unlocked for the current ship and equip one. Load fills
 * _unLockedItem, and "Default" is always added. OnEnable wires the buttons, finds the garage menu,
 * and points both the preview index and the equipped index at the ship's current flag. Next and
 * previous write the previewed flag onto the ship stats for display without saving. Equip saves
 * it, and OnDisable writes the equipped flag back so an unsaved preview is discarded. GetListItem
 * and SetListdata do nothing here.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using WelbeVel.Garage;

namespace WelbeVel.Hub
{
    public class FlagsCustomize : BuySelectListPage<Database.Flag>
    {
        public FlagListItem ListItem;
        protected FlagsTab _flagsTab;
        public GarageMenu GarageMenu;

        public WelbeVel.UI.UIButton NextButton;
        public WelbeVel.UI.UIButton PreviousButton;
        public WelbeVel.UI.UIButton EquipButton;
        public GameObject NoItems;

        /// <summary>
        /// index is the previewed position and equippedItem the saved position, both in
        /// _unLockedItem.
        /// </summary>
        protected int index;
        protected int equippedItem;
        protected string item = string.Empty;

        protected override BuySelectListItem ListItemPrefab
        {
            get { return ListItem; }
        }

        protected override List<Database.Flag> ShopList
        {
            get
            {
                return Database.Instance.Flags;
            }
        }

        public override string SaveID { get { return "FlagUnlocks"; } }

        protected override void Init()
        {
            Load();


            base.Init();

            // Added after base.Init, so "Default" is present even when nothing was unlocked.
            if(!_unLockedItem.Contains("Default"))
			{
				_unLockedItem.Add("Default");
			}
			
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            if (NextButton != null)
            {
                // Listeners are added on enable and removed on disable, so enabling the page
                // repeatedly does not stack calls.
                NextButton.onClick.AddListener(ShowNextItem);
            }

            if (PreviousButton != null)
            {
                PreviousButton.onClick.AddListener(ShowPreviousItem);
            }

            if (EquipButton != null)
            {
                EquipButton.onClick.AddListener(EquipItem);
            }

            if (GarageMenu == null)
            {
                GarageMenu = ItemSelect<GaragePlayer>.GetInstance("Shop") as GarageMenu;
            }

            // Without a garage menu or a current ship, the method stops before loading, though the
            // buttons stay wired.
            if (GarageMenu == null || GarageMenu.CurrentItem == null) return;

            Load();

            if (!_unLockedItem.Contains("Default"))
            {
                _unLockedItem.Add("Default");
            }

            // IndexOf returns -1 when the ship's flag is not in the list. Next then moves to 0,
            // and OnDisable skips the restore.
            equippedItem = GetIndex();
            index = equippedItem;
            // The arrows appear only with more than one flag, since "Default" alone has nothing to
            // cycle to.
            bool hasItems = _unLockedItem.Count > 1;

            if (PreviousButton != null)
            {
                PreviousButton.gameObject.SetActive(hasItems);
            }

            if (NextButton != null)
            {
                NextButton.gameObject.SetActive(hasItems);
            }

            if (NoItems != null)
            {
                NoItems.SetActive(!hasItems);
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (NextButton != null)
            {
                NextButton.onClick.RemoveListener(ShowNextItem);
            }

            if (PreviousButton != null)
            {
                PreviousButton.onClick.RemoveListener(ShowPreviousItem);
            }

            if (EquipButton != null)
            {
                EquipButton.onClick.RemoveListener(EquipItem);
            }

            if (GarageMenu != null && GarageMenu.CurrentItem != null)
            {
                if (_unLockedItem != null && _unLockedItem.Count > 0)
                {
                    if (equippedItem != -1)
                    {
                        SetID(_unLockedItem[equippedItem]);
                    }
                }
            }
        }

        protected override void MenuUpdate()
        {
            // The base refresh runs only when the menu data has a FlagsTab.
            _flagsTab = MenuData.GetMenuTab<FlagsTab>();

            if (_flagsTab != null)
            {
                base.MenuUpdate();
            }
        }

        private void ShowNextItem()
        {
            index++;
            // Wraps around. Example: with 3 flags, next from index 2 goes to 0.
            if (index >= _unLockedItem.Count)
            {
                index = 0;
            }

            SetID(_unLockedItem[index]);
            // Tells the ship its stats changed so the previewed flag is shown.
            GarageMenu.CurrentItem.ShipStatsChanged();

            // The Equip button is hidden while the already equipped flag is previewed.
            EquipButton.gameObject.SetActive(!(index == equippedItem));
        }

        private void ShowPreviousItem()
        {
            index--;
            if (index < 0)
            {
                index = _unLockedItem.Count - 1;
            }

            SetID(_unLockedItem[index]);
            GarageMenu.CurrentItem.ShipStatsChanged();

            EquipButton.gameObject.SetActive(!(index == equippedItem));
        }

        private void EquipItem()
        {
            SetID(_unLockedItem[index]);
            // Persists the flag, and recording equippedItem makes OnDisable restore this one.
            GarageMenu.CurrentItem.Save();
            equippedItem = index;
            EquipButton.gameObject.SetActive(false);

            AnalyticsEvent(item);
        }

        protected virtual void AnalyticsEvent(string eventID)
        {
            Analytics.AnalyticsManager.CreateEvent("Set Flags/Flags Customization", eventID);
        }

        /// <summary>
        /// SetID, GetIndex and AnalyticsEvent are virtual, so a subclass can target another ship
        /// stat with the same cycling logic.
        /// </summary>
        protected virtual void SetID(string ID)
        {
            GarageMenu.CurrentItem.ShipSaveStats.FlagId = ID;
        }

        protected virtual int GetIndex()
        {
            if (GarageMenu == null || GarageMenu.CurrentItem == null)
            {
                return 0;
            }

            return _unLockedItem.IndexOf(GarageMenu.CurrentItem.ShipSaveStats.FlagId);
        }

        protected override BuySelectListItem GetListItem(int index, int shopListindex)
        {
            return null;
        }

        protected override void SetListdata(BuySelectListItem ListItem, Database.Flag ShopItem, int index)
        {

        }

        protected override bool NullCheck()
        {
            // Only a null ShopList counts as missing data.
            if (ShopList == null) return true;
            return false;
        }
    }
}
