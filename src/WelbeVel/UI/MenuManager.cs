using System;
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.UI
{
    /// <summary>
    /// Opens and closes the scene's menus by Id, one current at a time, like TutorialMenuManager,
    /// and keeps a history: closing the current menu returns to the one before it. The startup
    /// menu (or no menu) runs at DefaultTimeScale, any other current menu at its own TimeScale.
    /// </summary>
    public class MenuManager : MonoBehaviour
    {
        public MenuInfo[] Menus;
        public Action<MenuInfo> OnMenuChanged;

        [MenuName] public string StartupMenu;

        /// <summary>
        /// Taken from Time.timeScale at Start; callers that pause for a panel of their own store
        /// the running scale here so closing restores it.
        /// </summary>
        public float DefaultTimeScale { get; set; } = 1f;

        public MenuInfo CurrentMenu { get; protected set; }

        public string CurrentMenuName
        {
            get { return CurrentMenu != null ? CurrentMenu.Name : null; }
        }

        /// <summary>
        /// Static, so the first manager to wake keeps it; later instances do not replace it.
        /// </summary>
        [NonSerialized]
        protected static MenuManager instance;

        // Menus in the order they were opened; the last one is returned to when the current closes.
        protected readonly List<MenuInfo> _history = new List<MenuInfo>();
        protected readonly Dictionary<MessageType, MessageMenu> _messageWindows = new Dictionary<MessageType, MessageMenu>();

        // A menu to open once the manager of the named scene starts (OpenMenuInScene).
        private static string pendingMenu;
        private static string pendingScene;
        private static Action<MenuInfo> pendingCallback;
        protected bool started;

        public static MenuManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<MenuManager>();
                }
                return instance;
            }
        }

        /// <summary>
        /// Opens menuId in sceneName: at once if that scene's manager is already running, else as
        /// soon as it starts. callback receives the opened menu (null if it does not exist).
        /// </summary>
        public static void OpenMenuInScene(string menuId, string sceneName, Action<MenuInfo> callback)
        {
            pendingMenu = menuId;
            pendingScene = sceneName;
            pendingCallback = callback;
            MenuManager manager = Instance;
            if (manager != null && manager.started && manager.gameObject.scene.name == sceneName)
            {
                manager.OpenPendingMenu();
            }
        }

        /// <summary>
        /// Every holder is hidden, so only menus opened later show; a MessageMenu type registers
        /// the first Menus entry that carries it.
        /// </summary>
        protected virtual void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            if (Menus == null)
            {
                Menus = new MenuInfo[0];
            }

            foreach (MenuInfo menu in Menus)
            {
                if (menu == null || menu.MenuRect == null)
                {
                    continue;
                }
                MessageMenu messageMenu = menu.MenuRect.GetComponent<MessageMenu>();
                if (messageMenu != null && !_messageWindows.ContainsKey(messageMenu.MessageType))
                {
                    messageMenu.MenuId = menu.Id;
                    _messageWindows.Add(messageMenu.MessageType, messageMenu);
                }
                menu.MenuRect.gameObject.SetActive(false);
                menu.MenuState = MenuState.Close;
            }
        }

        protected virtual void Start()
        {
            started = true;
            DefaultTimeScale = Time.timeScale;
            OpenMenu(StartupMenu);
            OpenPendingMenu();
        }

        protected virtual void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
            Time.timeScale = DefaultTimeScale;
        }

        public MenuInfo GetMenuInfo(string id)
        {
            return Menus == null ? null : Array.Find(Menus, m => m != null && m.Id == id);
        }

        /// <summary>
        /// Makes the menu current. closeParent hides the menu current so far (kept for the way
        /// back when it is in the history, else closed); saveInHistory records the new menu, so
        /// closing a later menu returns to it. The menu already current is returned unchanged.
        /// </summary>
        public virtual MenuInfo OpenMenu(string id, bool closeParent = false, bool saveInHistory = true)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            MenuInfo menu = GetMenuInfo(id);
            if (menu == null || menu == CurrentMenu)
            {
                return menu;
            }

            MenuInfo parent = CurrentMenu;
            if (parent != null && closeParent)
            {
                SetMenuState(parent, _history.Contains(parent) ? MenuState.Disable : MenuState.Close);
            }
            _history.Remove(menu);
            if (saveInHistory)
            {
                _history.Add(menu);
            }
            Show(menu);
            return menu;
        }

        /// <summary>
        /// Closes the menu (a panel added with AddMenusToHistory first, then Menus); when it was
        /// current, the last menu in the history becomes current again.
        /// </summary>
        public virtual void CloseMenu(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return;
            }
            MenuInfo menu = _history.FindLast(m => m.Id == id) ?? GetMenuInfo(id);
            if (menu != null)
            {
                Close(menu);
            }
        }

        /// <summary>
        /// The startup menu stays open unless closeStartupMenu is set.
        /// </summary>
        public virtual void CloseCurrentMenu(bool closeStartupMenu = false)
        {
            if (CurrentMenu == null || (!closeStartupMenu && CurrentMenu.Id == StartupMenu))
            {
                return;
            }
            Close(CurrentMenu);
        }

        /// <summary>
        /// Closes every menu and forgets the history; unless closeStartupMenu is set, the startup
        /// menu stays (or becomes) the current one.
        /// </summary>
        public virtual void CloseAllMenus(bool closeStartupMenu = false)
        {
            List<MenuInfo> menus = new List<MenuInfo>(_history);
            menus.AddRange(Menus);
            _history.Clear();
            CurrentMenu = null;

            foreach (MenuInfo menu in menus)
            {
                if (menu != null && menu.MenuState != MenuState.Close && (closeStartupMenu || menu.Id != StartupMenu))
                {
                    SetMenuState(menu, MenuState.Close);
                }
            }

            MenuInfo startup = closeStartupMenu ? null : GetMenuInfo(StartupMenu);
            if (startup != null)
            {
                _history.Add(startup);
            }
            Show(startup);
        }

        /// <summary>
        /// Records a panel shown by its owner (not one of Menus) as the current menu under id, so
        /// CloseMenu(id) or CloseCurrentMenu hides it and returns to the menu before.
        /// </summary>
        public void AddMenusToHistory(Transform menu, string id)
        {
            _history.RemoveAll(m => m.Id == id);
            MenuInfo info = new MenuInfo();
            info.Id = id;
            info.Name = id;
            info.MenuRect = menu as RectTransform;
            info.MenuState = MenuState.Open;
            _history.Add(info);
            CurrentMenu = info;
            MenuChanged(info);
        }

        /// <summary>
        /// Forgets the entries without hiding them; if the current one goes, the menu before it
        /// becomes current.
        /// </summary>
        public void RemoveMenuFromHistory(string id)
        {
            RemoveFromHistory(m => m.Id == id);
        }

        public void RemoveMenuFromHistory(Transform menu)
        {
            RemoveFromHistory(m => m.MenuRect != null && m.MenuRect == menu);
        }

        public MessageMenu MessageBox(string message, MessageType messageType = MessageType.Default, Action onConformClick = null, Action onCancelClick = null)
        {
            return MessageBox(message, string.Empty, messageType, onConformClick, onCancelClick);
        }

        /// <summary>
        /// Fills the message window of this type and opens it over the current menu; null when no
        /// entry of Menus carries a MessageMenu of this type.
        /// </summary>
        public virtual MessageMenu MessageBox(string message, string titel = "", MessageType messageType = MessageType.Default, Action onConformClick = null, Action onCancelClick = null)
        {
            MessageMenu messageMenu;
            if (!_messageWindows.TryGetValue(messageType, out messageMenu) || messageMenu == null)
            {
                return null;
            }
            messageMenu.Message = message;
            messageMenu.Titel = titel;
            messageMenu.Initialize(onConformClick, onCancelClick);
            OpenMenu(messageMenu.MenuId, false, true);
            return messageMenu;
        }

        #region Private Methods

        protected virtual void Close(MenuInfo menu)
        {
            bool wasCurrent = menu == CurrentMenu;
            _history.Remove(menu);
            if (wasCurrent)
            {
                CurrentMenu = null;
            }
            if (menu.MenuState != MenuState.Close || (menu.MenuRect != null && menu.MenuRect.gameObject.activeSelf))
            {
                SetMenuState(menu, MenuState.Close);
            }
            if (wasCurrent)
            {
                ReturnToPrevious();
            }
        }

        protected void RemoveFromHistory(Predicate<MenuInfo> match)
        {
            bool wasCurrent = CurrentMenu != null && match(CurrentMenu);
            _history.RemoveAll(match);
            if (wasCurrent)
            {
                CurrentMenu = null;
                ReturnToPrevious();
            }
        }

        protected void ReturnToPrevious()
        {
            Show(_history.Count > 0 ? _history[_history.Count - 1] : null);
        }

        /// <summary>
        /// Makes menu current (opening it again if it was hidden), sets the time scale and reports
        /// the change; null means no menu is current.
        /// </summary>
        protected void Show(MenuInfo menu)
        {
            if (menu != null && menu.MenuState != MenuState.Open)
            {
                SetMenuState(menu, MenuState.Open);
            }
            CurrentMenu = menu;
            Time.timeScale = menu == null || menu.Id == StartupMenu ? DefaultTimeScale : menu.TimeScale;
            MenuChanged(menu);
        }

        protected virtual void SetMenuState(MenuInfo menu, MenuState menuState)
        {
            menu.MenuState = menuState;
            UnityEngine.Events.UnityEvent stateEvent = menuState == MenuState.Open ? menu.MenuOpen : menuState == MenuState.Disable ? menu.MenuDisable : menu.MenuClosed;
            MenuUtilitys.SetMenuState(menu.MenuRect != null ? menu.MenuRect.gameObject : null, menuState, stateEvent);
        }

        protected void MenuChanged(MenuInfo menu)
        {
            if (OnMenuChanged != null)
            {
                OnMenuChanged(menu);
            }
        }

        private void OpenPendingMenu()
        {
            if (pendingMenu == null || (!string.IsNullOrEmpty(pendingScene) && gameObject.scene.name != pendingScene))
            {
                return;
            }
            string id = pendingMenu;
            Action<MenuInfo> callback = pendingCallback;
            pendingMenu = null;
            pendingScene = null;
            pendingCallback = null;
            MenuInfo menu = OpenMenu(id, true, true);
            if (callback != null)
            {
                callback(menu);
            }
        }

        #endregion
    }
}
