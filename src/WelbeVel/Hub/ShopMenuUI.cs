/*
 * Hosts shop pages under Shop and switches between them as menu data arrives. MenuOpen hides the
 * current page, finds or creates the page for the ShopData's prefab, passes it the data and
 * reports the opening. Pages are reused by name from a pool seeded with Shop's children. The
 * upgrade page is a separate child that is added to or removed from the menu history. It also
 * positions a quest-complete effect on request while enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.UI;

namespace WelbeVel.Hub
{
    public class ShopMenuUI : MonoBehaviour, IMenuData, IMenuOpen
    {
        public GameObject Shop;
        public HubMenuUpgrade HubMenuUpgrade;
        public UIButton CloseButton;
        public RectTransform QuestCompleteEffect;
        protected QuestDailyTab _dailyQuestTab;

        protected MenuBaseData _menuData;
        /// <summary>
        /// Holds Shop's original children plus every page created later. Lookups match on object
        /// name.
        /// </summary>
        protected List<Transform> _menuPools = new List<Transform>();

        public MenuBaseData MenuData
        {
            get { return _menuData; }
            set { _menuData = value; }
        }
        public Transform CurrentMenu { get; protected set; }

        protected virtual void Awake()
        {
            if (Shop != null)
            {
                foreach (Transform menu in Shop.transform)
                {
                    _menuPools.Add(menu);
                }
            }

            if (HubMenuUpgrade != null)
                HubMenuUpgrade.gameObject.SetActive(false);
        }

        protected virtual void OnEnable()
        {
            EventManager.OnPlayQuestCompleteEffect += OnPlayQuestCompleteEffect;
        }

        protected virtual void OnDisable()
        {
            // Hides the open page, reports the close by menu name, and removes the upgrade page
            // from the history so it cannot be reopened through it.
            DisableCurrentMenu();

            if (MenuData != null)
                HubEvents.MenuClosed(MenuData.Name);

            EventManager.OnPlayQuestCompleteEffect -= OnPlayQuestCompleteEffect;

            MenuManager.Instance.RemoveMenuFromHistory(HubMenuUpgrade.transform);
        }

        private void OnPlayQuestCompleteEffect(RectTransform questLocation)
        {
            QuestCompleteEffect.gameObject.SetActive(true);
            // Moves the effect to the quest element's screen x and y but keeps the effect's own z.
            QuestCompleteEffect.position = new Vector3(questLocation.position.x, questLocation.position.y, QuestCompleteEffect.position.z);
        }
 
        /// <summary>
        /// Only ShopData is handled. Any other menu data just leaves the previous page hidden. A
        /// ShopData without a prefab is logged and nothing opens.
        /// </summary>
        public void MenuOpen()
        {
            DisableCurrentMenu();

            if (MenuData is ShopData)
            {
                ShopData data = (ShopData)MenuData;

                if (data.ShopPrefab == null)
                {
                    Debug.Log(data.name + " is empty");
                    return;
                }

                Transform currentMenu = _menuPools.Find(a => a.name == data.ShopPrefab.name);

                if (currentMenu != null)
                {
                    currentMenu.gameObject.SetActive(true);
                }
                else
                {
                    currentMenu = Instantiate(data.ShopPrefab, Shop.transform).transform;
                    // Renaming the clone to the prefab's name lets the name lookup above find it
                    // on later opens instead of creating it again.
                    currentMenu.name = data.ShopPrefab.name;
                    currentMenu.transform.localScale = Vector3.one;
                    currentMenu.transform.localRotation = Quaternion.identity;
                    currentMenu.gameObject.SetActive(true);
                    _menuPools.Add(currentMenu);
                }

                CurrentMenu = currentMenu;

                // Gives the page the same menu data and a link back to this host, when the page
                // has a HubMenuBase.
                var hubMenuBase = currentMenu.GetComponent<HubMenuBase>();
                if (hubMenuBase != null)
                {
                    hubMenuBase.MenuData = MenuData;
                    hubMenuBase.ShopMenuUI = this;
                }

                HubEvents.MenuOpened(MenuData.Name);
            }
        }

        protected void DisableCurrentMenu()
        {
            if (CurrentMenu != null)
            {
                CurrentMenu.gameObject.SetActive(false);
                CurrentMenu = null;
            }
        }

        /// <summary>
        /// Showing the page copies the current menu data to it and records it as "UpgradeMenu" in
        /// the history. Hiding it removes that entry.
        /// </summary>
        public virtual void SetUpgradePageActive(bool value)
        {
            MenuUtilitys.SetMenuActive(HubMenuUpgrade.gameObject, value);

            if (value)
            {
                HubMenuUpgrade.MenuData = MenuData;
                MenuManager.Instance.AddMenusToHistory(HubMenuUpgrade.transform, "UpgradeMenu");
            }
            else
            {
                MenuManager.Instance.RemoveMenuFromHistory("UpgradeMenu");
            }
        }
    }
}
