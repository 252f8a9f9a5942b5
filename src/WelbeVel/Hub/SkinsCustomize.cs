/*
 * Lets the player preview and equip skins for the ship selected in the garage, cycling through the
 * skins it has unlocked. The list always starts with a "Default" entry, followed by unlocked
 * database skins of the ship's class. Next and Previous wrap around the list and write the
 * previewed ID into the ship's save stats. Equip saves the ship and marks that position as
 * equipped. Disabling the page writes the equipped ID back, so an unequipped preview is dropped.
 * The inherited shop-list rows are not used: GetListItem returns null and SetListdata does
 * nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Analytics;
using WelbeVel.Garage;
using WelbeVel.UI;

namespace WelbeVel.Hub
{
    public class SkinsCustomize : BuySelectListPage<Database.Skin>
    {
        public FlagListItem ListItem;

        protected SkinsTab _skinsTab;

        public GarageMenu GarageMenu;

        public UIButton NextButton;

        public UIButton PreviousButton;

        public UIButton EquipButton;

        public GameObject NoItems;

        protected int index;

        protected int equippedItem;

        protected List<Database.Skin> _unlockedSkins = new List<Database.Skin>();

        protected string item = string.Empty;

        protected override BuySelectListItem ListItemPrefab
        {
            get
            {
                return ListItem;
            }
        }

        protected override List<Database.Skin> ShopList
        {
            get
            {
                return Singleton<Database>.Instance.Skins;
            }
        }

        public override string SaveID
        {
            get
            {
                return "SkinUnlocks";
            }
        }

        protected override void Init()
        {
            // Load runs first, so "Default" is added to the list just loaded instead of being lost
            // when it is replaced.
            Load();
            base.Init();

            if (!_unLockedItem.Contains("Default"))
            {
                _unLockedItem.Add("Default");
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            if (NextButton != null)
            {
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

            // Without a selected ship there is no class to filter by, so building the list and
            // subscribing to OnItemChanged are both skipped.
            if (GarageMenu == null || GarageMenu.CurrentItem == null)
            {
                return;
            }

            Load();
            SetUnlockedSkinList();
            equippedItem = GetIndex();
            index = equippedItem;
            // Navigation is shown only when there is a skin besides "Default"; otherwise NoItems
            // is shown.
            bool hasmore = _unlockedSkins.Count > 1;

            if (PreviousButton != null)
            {
                PreviousButton.gameObject.SetActive(hasmore);
            }

            if (NextButton != null)
            {
                NextButton.gameObject.SetActive(hasmore);
            }

            if (NoItems != null)
            {
                NoItems.SetActive(!hasmore);
            }

            GarageMenu.OnItemChanged += OnItemChanged;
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
            
            // Reverts any previewed skin to the equipped one. equippedItem is -1 when the ship's
            // skin is not in the list, and in that case nothing is written.
            if (GarageMenu.CurrentItem != null && _unlockedSkins != null && _unlockedSkins.Count > 0 && equippedItem != -1)
            {
                SetID(_unlockedSkins[equippedItem].ID);
            }

            GarageMenu.OnItemChanged -= OnItemChanged;
        }

        /// <summary>
        /// Rebuilds the list for the newly selected ship and resets the preview position to its
        /// equipped skin.
        /// </summary>
        protected void OnItemChanged()
        {
            SetUnlockedSkinList();
            equippedItem = GetIndex();
            index = equippedItem;
        }

        protected override void MenuUpdate()
        {
            // The base list update runs only when the menu data carries a SkinsTab.
            _skinsTab = MenuData.GetMenuTab<SkinsTab>();

            if (_skinsTab != null)
            {
                base.MenuUpdate();
            }
        }

        private void ShowNextItem()
        {
            index++;

            // Wraps to the start: with three skins, index 2 becomes 3 and then 0.
            if (index >= _unlockedSkins.Count)
            {
                index = 0;
            }

            SetID(_unlockedSkins[index].ID);
            GarageMenu.CurrentItem.ShipStatsChanged();
            // Equip is offered only while the previewed skin differs from the equipped skin.
            EquipButton.gameObject.SetActive(!(index == equippedItem));
        }

        private void ShowPreviousItem()
        {
            index--;

            if (index < 0)
            {
                // Wraps to the end: from 0 the index goes to -1 and then to Count - 1.
                index = _unlockedSkins.Count - 1;
            }

            SetID(_unlockedSkins[index].ID);
            GarageMenu.CurrentItem.ShipStatsChanged();
            EquipButton.gameObject.SetActive(!(index == equippedItem));

        }

        private void EquipItem()
        {
            SetID(_unlockedSkins[index].ID);
            GarageMenu.CurrentItem.Save();
            equippedItem = index;
            EquipButton.gameObject.SetActive(false);
            AnalyticsEvent(item);
        }

        protected virtual void AnalyticsEvent(string eventID)
        {
            AnalyticsManager.CreateEvent("Set Skins/Skin Customization", eventID);
        }

        protected virtual void SetID(string ID)
        {
            GarageMenu.CurrentItem.ShipSaveStats.SkinId = ID;
        }

        protected virtual int GetIndex()
        {
            // Find returns null when no skin has the ship's SkinId, and IndexOf(null) then gives
            // -1.
            return _unlockedSkins.IndexOf(_unlockedSkins.Find(x => x.ID == GarageMenu.CurrentItem.ShipSaveStats.SkinId));
        }

        private void SetUnlockedSkinList()
        {
            _unlockedSkins.Clear();
            int length = _unLockedItem.Count;
            // A Skin with only its ID set to "Default" is placed first, and saved "Default"
            // entries are skipped below so that it appears only once.
            Database.Skin item = new Database.Skin();
            item.ID = "Default";
            _unlockedSkins.Add(item);

            for (int i = 0; i < length; i++)
            {
                if (_unLockedItem[i] == "Default")
                {
                    continue;
                }

                // IDs the database does not resolve are left out, and so are skins for other ship
                // classes.
                item = Singleton<Database>.Instance.GetSkin(_unLockedItem[i]);

                if (item != null && GarageMenu.CurrentItem.PlayerShipData.ShipClass == item.ShipClass)
                {
                    _unlockedSkins.Add(item);
                }
            }
        }


        protected override BuySelectListItem GetListItem(int index, int shopListindex)
        {
            return null;
        }

        protected override void SetListdata(BuySelectListItem ListItem, Database.Skin ShopItem, int index)
        {
        }

        /// <summary>
        /// Only ShopList is checked, because this page never builds rows from a prefab.
        /// </summary>
        protected override bool NullCheck()
        {
            if (ShopList == null)
            {
                return true;
            }

            return false;
        }
    }
}
