/*
 * Shows what a building's next upgrade level still needs, lets the player deliver warehouse goods
 * toward it, and starts the build once everything is in. The MenuData setter and OnEnable hook
 * Refresh to the data's change event, and OnDisable unhooks it. Refresh rebuilds the reused
 * requirement rows, recomputes _requirementsMet and decides which objects show. Update only drives
 * the build timer while a build runs. A goods row opens a transfer popup whose callback,
 * DeliverGoods, moves stock from the hub inventory into the upgrade and redraws the page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;
using WelbeVel.Utility;

namespace WelbeVel.Hub
{
    /// <summary>
    /// The building-upgrade page. It lists what the next level's ShopUpgrade asks for: goods
    /// (delivered from the warehouse through TransferGoodsUI into MenuBaseData.AddUpgradeItem) and
    /// treasures (collected on the map). Once all are in, the upgrade button starts the build with
    /// MenuBaseData.UpgradeShop; while it builds the page shows the time left.
    /// </summary>
    public class HubMenuUpgrade : MonoBehaviour, IMenuData
    {
        [Header("Upgrade")]
        public Text DescriptionText;
        public Transform ResourceParent;
        public HubResourceItem ResourceItemPrefab;
        public TransferGoodsUI TransferGoodsUI;
        public UIButton UpgradeButton;
        public UIButton BackButton;
        public GameObject MaxLevelObject;
        [Header("Build timer")]
        public GameObject BuildTimeObject;
        public Text BuildTimeText;
        public Image BuildTimeImage;

        /// <summary>
        /// Subscribed to OnDataChange only while this component is enabled; the setter moves the
        /// subscription when the data is swapped.
        /// </summary>
        protected MenuBaseData _menuData;
        /// <summary>
        /// Rows reused by position across refreshes; they are never destroyed, and the ones a
        /// shorter list leaves over are hidden.
        /// </summary>
        protected List<HubResourceItem> _resourceItems = new List<HubResourceItem>();
        /// <summary>
        /// Written only by Refresh, so the upgrade click refreshes first rather than trusting a
        /// stale value.
        /// </summary>
        protected bool _requirementsMet;

        public MenuBaseData MenuData
        {
            get { return _menuData; }
            set
            {
                // Unhooks the old data so it stops redrawing this page after the swap.
                if (_menuData != null) _menuData.OnDataChange -= Refresh;
                _menuData = value;
                // When the page is inactive it does not subscribe here; OnEnable does it later.
                // This keeps one subscription for each removal in OnDisable.
                if (_menuData != null && isActiveAndEnabled) _menuData.OnDataChange += Refresh;
                Refresh();
            }
        }

        /// <summary>
        /// The next level's upgrade data, or null at the top level.
        /// </summary>
        protected ShopUpgrade NextUpgrade
        {
            get
            {
                if (_menuData == null) return null;
                // Level L's upgrade lives at index L + 1. For example, with four entries and level
                // 3, next is 4, which is not below 4, so the result is null and the max-level
                // object shows.
                int next = _menuData.GetLevel() + 1;
                return next < _menuData.ShopUpgrades.Length ? _menuData.ShopUpgrades[next] : null;
            }
        }

        // Buttons are hooked up here rather than in Awake, which a subclass may declare for itself.
        protected virtual void OnEnable()
        {
            if (UpgradeButton != null) UpgradeButton.onClick.AddListener(OnClickUpgradeButton);
            if (BackButton != null) BackButton.onClick.AddListener(OnClickBackButton);
            // Matched by the removal in OnDisable, so enable and disable cycles never stack
            // handlers.
            if (_menuData != null) _menuData.OnDataChange += Refresh;
            Refresh();
        }

        protected virtual void OnDisable()
        {
            if (UpgradeButton != null) UpgradeButton.onClick.RemoveListener(OnClickUpgradeButton);
            if (BackButton != null) BackButton.onClick.RemoveListener(OnClickBackButton);
            if (_menuData != null) _menuData.OnDataChange -= Refresh;
        }

        protected virtual void Update()
        {
            // Without a running build the timer is left alone; Refresh hides BuildTimeObject in
            // that case.
            if (_menuData == null || !_menuData.UpgradeActive()) return;

            if (BuildTimeText != null)
            {
                // The remaining build time comes in ticks and is converted to seconds. For
                // example, 36,000,000,000 ticks is 3600 s, shown as one hour.
                BuildTimeText.text = UtilityFunctions.FormatToTime((float)TimeSpan.FromTicks(_menuData.GetCurrentBuildTime()).TotalSeconds, TimeFormat.HHMMSS);
            }
            if (BuildTimeImage != null)
            {
                // The fill follows GetCurrentBuildTime01, which is narrowed to float for the
                // image.
                BuildTimeImage.fillAmount = (float)_menuData.GetCurrentBuildTime01();
            }
        }

        /// <summary>
        /// Redraws the requirement list and the buttons from the menu data.
        /// </summary>
        public virtual void Refresh()
        {
            if (_menuData == null) return;

            ShopUpgrade next = NextUpgrade;
            bool building = _menuData.UpgradeActive();
            // Counts the rows filled so far: goods first, then treasures.
            int index = 0;
            // Starts true only when a next level exists, and each requirement ANDs into it. At max
            // level it stays false. During a build the loops are skipped, but the button is still
            // locked by the building check below.
            _requirementsMet = next != null;

            if (next != null && !building)
            {
                foreach (InventoryItem required in next.UpgradeItems)
                {
                    // Both amounts are rounded, so 2.6 delivered of 3 shows as 3/3 and counts as
                    // met.
                    int delivered = Mathf.RoundToInt(_menuData.GetUpgradeItemAmount(required.Type));
                    int total = Mathf.RoundToInt(required.Amount);
                    ItemType type = required.Type;
                    // The row's click handler uses the local copy of this row's type.
                    HubResourceItem item = GetResourceItem(index++, () => OnClickGoods(type));
                    item.SetGoodsIcon(type);
                    item.SetAmount(delivered, total);
                    item.SetActive(delivered < total);
                    _requirementsMet &= delivered >= total;
                }

                if (next.TreasureRequirements != null)
                {
                    foreach (TreasureID treasure in next.TreasureRequirements)
                    {
                        // A treasure counts as met once it is in the account's collected set, and
                        // it is shown as 0/1 or 1/1.
                        bool collected = Account.Instance.CollectedTreasures.Property.Contains(treasure);
                        TreasureID id = treasure;
                        HubResourceItem item = GetResourceItem(index++, () => OnClickTreasure(id));
                        item.SetGoodsIcon(treasure, collected);
                        item.SetAmount(collected ? 1 : 0, 1);
                        item.SetActive(!collected);
                        _requirementsMet &= collected;
                    }
                }
            }

            // Hides rows left from a longer earlier list. For example, with 5 rows before and 3
            // now, rows 3 and 4 are hidden. At max level or during a build, index stays 0 and
            // every row hides.
            for (int i = index; i < _resourceItems.Count; i++)
            {
                _resourceItems[i].gameObject.SetActive(false);
            }

            if (DescriptionText != null)
            {
                DescriptionText.text = next != null ? I2.Loc.ScriptLocalization.Get(next.UpgradeDescription) : string.Empty;
            }
            if (MaxLevelObject != null) MaxLevelObject.SetActive(next == null);
            if (BuildTimeObject != null) BuildTimeObject.SetActive(building);
            if (UpgradeButton != null)
            {
                // The button appears only when there is a next level and no build is running, and
                // it is clickable only when every requirement is met.
                UpgradeButton.gameObject.SetActive(next != null && !building);
                UpgradeButton.Interactable = _requirementsMet && !building;
            }
        }

        /// <summary>
        /// Opens the delivery popup for one good: at most what is still needed and what the
        /// warehouse holds.
        /// </summary>
        protected virtual void OnClickGoods(ItemType type)
        {
            ShopUpgrade next = NextUpgrade;
            if (TransferGoodsUI == null || next == null) return;

            InventoryItem required = next.UpgradeItems.Find(x => x.Type == type);
            int stock = Account.Instance.GetItemCount(InventoryType.HubInventory, type);
            // The popup limit is what is still needed, kept between zero and the warehouse stock.
            // For example, needing 10 with 4 delivered and 3 in stock gives 6 clamped to 3. With
            // 20 in stock it gives 6, and with 11 already delivered it gives 0.
            int needed = Mathf.RoundToInt(required.Amount - _menuData.GetUpgradeItemAmount(type));
            int max = Mathf.Clamp(needed, 0, stock);
            Database.Item itemData = Singleton<Database>.Instance.GetItem(type);
            string title = itemData != null ? I2.Loc.ScriptLocalization.Get(itemData.Name) : type.ToString();

            // DeliverGoods receives the amount chosen in the popup.
            TransferGoodsUI.TransferGoodsPopup(title, stock, max, type, DeliverGoods);
        }

        protected virtual void OnClickTreasure(TreasureID treasureID)
        {
            if (TransferGoodsUI != null) TransferGoodsUI.TreasurePopup(treasureID);
        }

        /// <summary>
        /// Moves the chosen goods from the warehouse into the upgrade.
        /// </summary>
        protected virtual void DeliverGoods(InventoryItem item)
        {
            // Stock is read again at delivery and the popup amount is rounded and capped by it, so
            // nothing beyond what the warehouse holds is removed.
            int stock = Account.Instance.GetItemCount(InventoryType.HubInventory, item.Type);
            item.Amount = Mathf.Min(Mathf.RoundToInt(item.Amount), stock);
            if (item.Amount <= 0 || _menuData == null) return;

            // The goods leave the hub inventory before being credited to the upgrade.
            Account.Instance.RemoveInventoryItem(InventoryType.HubInventory, item);
            // Tells other hub views that this item's stock changed.
            HubEvents.ItemChanged(InventoryType.HubInventory, item.Type);
            _menuData.AddUpgradeItem(item);
            Refresh();
        }

        /// <summary>
        /// Starts the build when every good and treasure is in; it grants the building's
        /// experience.
        /// </summary>
        protected virtual void OnClickUpgradeButton()
        {
            // Recomputes _requirementsMet from current deliveries and treasures before deciding.
            Refresh();
            if (!_requirementsMet || _menuData.UpgradeActive()) return;

            _menuData.UpgradeShop();
            // ExperienceEarned is read after UpgradeShop has run, and only a positive amount is
            // granted.
            if (_menuData.ExperienceEarned > 0)
            {
                Account.Instance.GainExperience(_menuData.ExperienceEarned);
            }
            // Redraws so the button hides and the build timer shows.
            Refresh();
        }

        /// <summary>
        /// Closes the page through the building menu that opened it, so its own page comes back.
        /// </summary>
        protected virtual void OnClickBackButton()
        {
            // Searches every loaded ShopMenuUI for the one whose upgrade page is this instance.
            ShopMenuUI shop = Array.Find(FindObjectsOfType<ShopMenuUI>(), x => x.HubMenuUpgrade == this);
            HubMenuBase page = shop != null && shop.CurrentMenu != null ? shop.CurrentMenu.GetComponent<HubMenuBase>() : null;
            if (page != null)
            {
                // Deselects the owning page's upgrade tab before that page switches back to
                // itself.
                if (page.UpgradeBtn != null) page.UpgradeBtn.Selected = false;
                page.SetUpgradePageActive(false);
            }
            else
            {
                // If no owning building menu is found, this page simply deactivates itself.
                MenuUtilitys.SetMenuActive(gameObject, false);
            }
        }

        /// <summary>
        /// Returns the row at index, creating it under ResourceParent, or this transform if that is
        /// unset, when the pool is short. Refresh asks for indices in order, so the pool grows one
        /// row at a time.
        /// </summary>
        protected HubResourceItem GetResourceItem(int index, Action onClick)
        {
            HubResourceItem item;
            if (index < _resourceItems.Count)
            {
                item = _resourceItems[index];
            }
            else
            {
                item = Instantiate(ResourceItemPrefab, ResourceParent != null ? ResourceParent : transform);
                _resourceItems.Add(item);
            }

            if (item.Button != null)
            {
                // A reused row still holds the handler from the previous Refresh; clearing it
                // keeps one click from running several actions.
                item.Button.onClick.RemoveAllListeners();
                item.Button.onClick.AddListener(() => onClick());
            }
            item.gameObject.SetActive(true);
            return item;
        }
    }
}
