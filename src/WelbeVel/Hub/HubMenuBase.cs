/*
 * Base component for a hub menu. It binds to a MenuBaseData asset, shows that asset's localized
 * name and tier, and switches between the normal pages and an upgrade page. Assigning MenuData
 * moves the subscriptions to OnUpgrade and OnDataChange onto the new asset. It then pushes the
 * same data to every other IMenuData on this object and on the switch menu's pages, and finally
 * calls OnMenuDataUpdate for subclasses. The upgrade page opens from the button or, while enabled,
 * from HubEvents.OnOpenUpgradePage, and disabling always closes it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WelbeVel.UI;
using DG.Tweening;

namespace WelbeVel.Hub
{
    public class HubMenuBase : MonoBehaviour, IMenuData
    {
        protected MenuBaseData _menuData;

        /// <summary>
        /// The setter goes through SetMenuData, so assigning rewires events and child components,
        /// not just the field.
        /// </summary>
        public MenuBaseData MenuData { get { return _menuData; } set { SetMenuData(value); } }
        public ShopMenuUI ShopMenuUI { get; set; }

        [System.Serializable]
        public class BoolEvent : UnityEvent<bool> { }

        [Header("Menu info")]
        public Text MenuName;
        public Text MenuLevel;
        public Text MenuLevelNumber;
        public Transform Pages;
        public UIButton UpgradeBtn;

        public UISwitchMenu UISwitchMenu;

        [Header("Events")]
        public BoolEvent UpgradeUpgradePageActive;

        protected Tween _fillTween;
        protected HubMenuUpgrade _hubMenuUpgrade;

        protected virtual void Awake()
        {
            if (UpgradeBtn != null)
            {
                // With Toggle on, each click flips Selected, and OnClickUpgradeBtn opens or closes
                // the page to match.
                UpgradeBtn.Toggle = true;
                UpgradeBtn.onClick.AddListener(OnClickUpgradeBtn);
            }
            // Subscribed in Awake and removed in OnDestroy, not in OnEnable and OnDisable, so the
            // tier label is re-localized even while the menu is hidden.
            EventManager.OnLanguageChanged += OnLanguageChanged;
        }

        protected virtual void OnDestroy()
        {
            EventManager.OnLanguageChanged -= OnLanguageChanged;
        }

        protected virtual void OnClickUpgradeBtn()
        {
            SetUpgradePageActive(UpgradeBtn.Selected);
        }

        /// <summary>
        /// true shows the upgrade page and hides the switch menu's pages and buttons. The
        /// UnityEvent receives the inverse, so its listeners get true when the normal view is
        /// showing.
        /// </summary>
        public virtual void SetUpgradePageActive(bool value)
        {
            if (ShopMenuUI != null)
            {
                ShopMenuUI.SetUpgradePageActive(value);
            }
            if (UISwitchMenu != null)
            {
                UISwitchMenu.SetMenusActive(!value);
                UISwitchMenu.SetButtonsActive(!value);
            }
            if (UpgradeUpgradePageActive != null)
            {
                UpgradeUpgradePageActive.Invoke(!value);
            }
        }

        protected virtual void OnEnable()
        {
            HubEvents.OnOpenUpgradePage += HubEvents_OnOpenUpgradePage;
        }

        protected virtual void OnDisable()
        {
            if (UpgradeBtn != null)
            {
                // Deselecting and closing here means a re-enabled menu always opens on its normal
                // pages.
                UpgradeBtn.Selected = false;
            }
            SetUpgradePageActive(false);
            HubEvents.OnOpenUpgradePage -= HubEvents_OnOpenUpgradePage;
        }

        private void HubEvents_OnOpenUpgradePage()
        {
            // UpgradeBtn is optional, as in Awake.
            if (UpgradeBtn != null)
            {
                UpgradeBtn.Selected = true;
            }
            SetUpgradePageActive(true);
        }

        protected virtual void OnMenuUpgrade()
        {
            if (MenuLevel != null)
            {
                int level = _menuData.GetLevel();
                MenuLevel.text = I2.Loc.ScriptLocalization.Get("General/Tier");
                // Levels are stored from 0 but shown from 1, so level 0 displays as tier 1.
                MenuLevelNumber.text = (level + 1).ToString();
            }
        }

        private void OnLanguageChanged()
        {
            if (MenuLevel != null && _menuData != null)
            {
                int level = _menuData.GetLevel();
                MenuLevel.text = I2.Loc.ScriptLocalization.Get("General/Tier");
                MenuLevelNumber.text = (level + 1).ToString();
            }
        }

        protected virtual void SetMenuData(MenuBaseData menuData)
        {
            if (_menuData != null)
            {
                // Unsubscribing from the previous asset first keeps an earlier building's upgrades
                // from updating this menu.
                _menuData.OnUpgrade -= OnMenuUpgrade;
                _menuData.OnDataChange -= OnMenuDataUpdate;
            }

            _menuData = menuData;
            _menuData.OnUpgrade += OnMenuUpgrade;
            _menuData.OnDataChange += OnMenuDataUpdate;

            if (MenuName != null)
            {
                MenuName.text = I2.Loc.ScriptLocalization.Get(menuData.Name);
            }
            if (MenuLevel != null && MenuLevelNumber != null)
            {
                MenuLevel.text = I2.Loc.ScriptLocalization.Get("General/Tier");
                MenuLevelNumber.text = (menuData.GetLevel() + 1).ToString();
            }
            if (UISwitchMenu != null)
            {
                SetSwitchMenuMenuData(UISwitchMenu, menuData);
            }

            IMenuData[] menuDatas = GetComponents<IMenuData>();

            foreach (IMenuData data in menuDatas)
            {
                // GetComponents also returns this component; assigning its own MenuData would call
                // SetMenuData again without end.
                if (data == this) { continue; }

                if (data != null)
                {
                    data.MenuData = menuData;
                }
            }

            OnMenuDataUpdate();
        }

        /// <summary>
        /// Only components on each page object itself are found, not on its children, and null page
        /// slots are skipped.
        /// </summary>
        protected void SetSwitchMenuMenuData(UISwitchMenu switchMenu, MenuBaseData menuData)
        {
            foreach (RectTransform tempRect in switchMenu.Menus)
            {
                if (tempRect == null) { continue; }
                IMenuData tempData = tempRect.GetComponent<IMenuData>();

                if (tempData != null)
                {
                    tempData.MenuData = menuData;
                }
            }
        }

        protected void SetObjsMenuMenuData(GameObject[] objs, MenuBaseData menuData)
        {
            foreach (GameObject obj in objs)
            {
                if (obj == null) { continue; }

                IMenuData tempData = obj.GetComponent<IMenuData>();

                if (tempData != null)
                {
                    tempData.MenuData = menuData;
                }
            }
        }

        /// <summary>
        /// Empty hook that subclasses override; it runs after every data assignment and every
        /// OnDataChange.
        /// </summary>
        protected virtual void OnMenuDataUpdate()
        {

        }
    }
}
