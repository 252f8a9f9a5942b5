/*
 * On Awake, hooks the sibling UIButton's click to OnPointerClick. That method forwards to the
 * scene's MenuManager according to Type: it opens or closes the menu MenuId, or closes all menus
 * or the current one. A click does nothing when no MenuManager is found.
 */
using UnityEngine;

namespace WelbeVel.UI
{
    /// <summary>
    /// Makes the UIButton beside it open or close a menu of the MenuManager.
    /// </summary>
    [RequireComponent(typeof(UIButton))]
    public class MenuButton : MonoBehaviour
    {
        public enum ButtonType
        {
            OpenMenu,
            CloseMenu,
            CloseAllMenus,
            CloseCurrentMenu
        }

        public ButtonType Type;
        [MenuName]
        public string MenuId;
        /// <summary>
        /// Read only for OpenMenu, where it hides the menu that was current until now.
        /// </summary>
        public bool CloseParentMenu = true;
        public bool SaveMenuToHistory = true;
        /// <summary>
        /// Read only for CloseAllMenus and CloseCurrentMenu; when false, the startup menu stays
        /// open.
        /// </summary>
        public bool CloseStartupMenu;

        protected UIButton UIButton;

        protected virtual void Awake()
        {
            UIButton = GetComponent<UIButton>();
            if (UIButton != null)
            {
                UIButton.onClick.AddListener(OnPointerClick);
            }
        }

        public virtual void OnPointerClick()
        {
            // Looked up on each click, so a manager created after this button woke is still found.
            MenuManager menuManager = MenuManager.Instance;
            if (menuManager == null)
            {
                return;
            }

            switch (Type)
            {
                case ButtonType.OpenMenu:
                    menuManager.OpenMenu(MenuId, CloseParentMenu, SaveMenuToHistory);
                    break;
                case ButtonType.CloseMenu:
                    menuManager.CloseMenu(MenuId);
                    break;
                case ButtonType.CloseAllMenus:
                    menuManager.CloseAllMenus(CloseStartupMenu);
                    break;
                case ButtonType.CloseCurrentMenu:
                    menuManager.CloseCurrentMenu(CloseStartupMenu);
                    break;
            }
        }
    }
}
