/*
 * Opens and closes tutorial panels described by TutorialInfo entries and keeps one current panel.
 * Opening a panel sets Time.timeScale to that panel's TimeScale, and closing or destroying sets it
 * back to the value captured in Start. Awake hides every panel holder and indexes the holders that
 * carry a MessageMenu by their MessageType, and MessageBox later uses that index to fill and open
 * a message panel. Each open and close passes through SetMenuState and then reports to
 * OnMenuChanged.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using WelbeVel.UI;

namespace WelbeVel.Tutorial
{
    public class TutorialMenuManager : MonoBehaviour
    {
        #region Members
        public TutorialInfo[] Menus;
        /// <summary>
        /// Receives the panel that opened, or null after any close.
        /// </summary>
        public Action<TutorialInfo> OnMenuChanged;
        public TutorialInfo currentMenu;

        [TutorialName] public string StartupMenu;
        [TutorialName] public string OutOfFocusMenu;
        public bool IgnoreStartupMenu;

        /// <summary>
        /// Time.timeScale as it was in Start. Every close and OnDestroy restore it.
        /// </summary>
        protected float resetTimeScale;

        /// <summary>
        /// Set by the first Awake or by the Instance getter's search; a later instance's Awake
        /// leaves it unchanged.
        /// </summary>
        [NonSerialized]
        protected static TutorialMenuManager instance;
        protected bool started = false;

        #endregion

        /// <summary>
        /// One message panel per MessageType. When several panels share a type, the first in Menus
        /// order keeps it.
        /// </summary>
        protected Dictionary<MessageType, MessageWindowsInfo> messagesWindows = new Dictionary<MessageType, MessageWindowsInfo>();

        #region Properties
        public static TutorialMenuManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<TutorialMenuManager>();
                }

                return instance;
            }
        }
        #endregion

        #region Unity callback

        protected virtual void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }

            for (int i = 0; i < Menus.Length; i++)
            {
                TutorialInfo menu = Menus[i];

                MessageMenu messageMenu = menu.Holder.GetComponent<MessageMenu>();
                if (messageMenu != null && !messagesWindows.ContainsKey(messageMenu.MessageType))
                {
                    MessageWindowsInfo messageWindowsInfo = new MessageWindowsInfo();
                    messageWindowsInfo.id = menu.Id;
                    messageWindowsInfo.messageMenu = messageMenu;
                    messagesWindows.Add(messageMenu.MessageType, messageWindowsInfo);
                }

                if (menu.Holder != null)
                {
                    // Every holder starts hidden, and panels appear only through OpenMenu.
                    menu.Holder.gameObject.SetActive(false);
                }
            }
        }

        protected virtual void Start()
        {
            started = true;

            // Captured before OpenMenu changes it, so the saved value is the time scale the scene
            // had before any panel opened.
            resetTimeScale = Time.timeScale;

            OpenMenu(StartupMenu);
        }

        protected virtual void OnApplicationFocus(bool focusStatus)
        {
            // Focus events that arrive before Start are ignored, because no time scale has been
            // saved yet.
            if (!started) return;

            // While the startup panel is current and IgnoreStartupMenu is off, a focus change
            // leaves that panel in place.
            if (currentMenu != null && !IgnoreStartupMenu && StartupMenu != string.Empty && currentMenu.Id == StartupMenu)
            {
                return;
            }

            // Both gaining and losing focus open OutOfFocusMenu. FindIndex gives -1 when no Id
            // matches, and OpenMenu then does nothing.
            int outOfFocusMenuIndex = Array.FindIndex(Menus, m => m.Id == OutOfFocusMenu);

            OpenMenu(outOfFocusMenuIndex);

            if (outOfFocusMenuIndex > 0 && outOfFocusMenuIndex < Menus.Length && Menus[outOfFocusMenuIndex] != null)
            {
                Time.timeScale = Menus[outOfFocusMenuIndex].TimeScale;
            }
        }

        #endregion

        public virtual TutorialInfo GetTutorialInfo(string id)
        {
            if (Menus == null)
            {
                return null;
            }

            return Array.Find(Menus, m => m.Id == id);
        }

        public virtual TutorialInfo OpenMenu(string id, bool closeParent = false, bool saveInHistory = true)
        {
            if (id == string.Empty) return null;

            // An unknown id gives index -1, which the int overload turns into a null result.
            var menuIndex = Array.FindIndex(Menus, m => m.Id == id);

            return OpenMenu(menuIndex, closeParent, saveInHistory);
        }

        public virtual TutorialInfo OpenMenu(int index, bool closeParent = false, bool saveInHistory = true)
        {
            if (index < 0 || index >= Menus.Length)
            {
                return null;
            }

            // Reopening the current panel returns it without firing events or changing the time
            // scale.
            if (currentMenu == Menus[index])
            {
                return currentMenu;
            }

            TutorialInfo menu = Menus[index];

            // Nothing here closes the previous current panel; SetMenuState only makes the new
            // panel current.
            SetMenuState(menu, MenuState.Open);
            MenuChanged(menu);
            // A panel with TimeScale 0 pauses scaled time until a close restores resetTimeScale.
            Time.timeScale = menu.TimeScale;

            return menu;
        }

        public virtual void CloseMenu(string id)
        {
            if (id == string.Empty)
            {
                return;
            }

            CloseMenu(Array.FindIndex(Menus, m => m.Id == id));
        }

        public virtual void CloseMenu(int index)
        {
            if (index < 0 || index >= Menus.Length)
            {
                return;
            }

            TutorialInfo menu = Menus[index];

            // Just to make sure that this menu is inactive in this case
            menu.Holder.gameObject.SetActive(false);
            // Closing any panel, whether current or not, restores resetTimeScale and reports null.
            SetMenuState(menu, MenuState.Close);
            Time.timeScale = resetTimeScale;

            MenuChanged(null);
        }

        /// <summary>
        /// Closes the current panel, resets the time scale and reports no menu.
        /// </summary>
        public virtual void CloseCurrentMenu()
        {
            // With no current panel, SetMenuState skips the null, so only the time scale reset and
            // the null report happen.
            SetMenuState(currentMenu, MenuState.Close);
            Time.timeScale = resetTimeScale;

            MenuChanged(null);
        }

        public virtual void CloseAllMenus()
        {
            // The time scale is reset even when Menus is null, and panels without a Holder are
            // skipped.
            Time.timeScale = resetTimeScale;

            if (Menus == null)
            {
                return;
            }

            foreach (var menu in Menus)
            {
                if (menu.Holder != null)
                {
                    SetMenuState(menu, MenuState.Close);
                }
            }
            MenuChanged(null);
        }

        /// <summary>
        /// Empty hooks for subclasses; TutorialManager doesn't override them.
        /// </summary>
        public virtual void StartTutorial()
        {
        }

        public virtual void ContinueTutorial()
        {
        }

        public virtual void TutorialComplete()
        {
        }

        public MessageMenu MessageBox(string message, MessageType messageType = MessageType.Default, Action onConformClick = null, Action onCancelClick = null)
        {
            // Same as the overload below, with an empty title.
            return MessageBox(message, string.Empty, messageType, onConformClick, onCancelClick);
        }

        public virtual MessageMenu MessageBox(string message, string titel = "", MessageType messageType = MessageType.Default, Action onConformClick = null, Action onCancelClick = null)
        {
            if (!messagesWindows.ContainsKey(messageType))
            {
                // Returns null when Awake found no message panel for this type.
                return null;
            }

            MessageWindowsInfo messageWindowsInfo = messagesWindows[messageType];

            messageWindowsInfo.messageMenu.MenuId = messageWindowsInfo.id;
            messageWindowsInfo.messageMenu.Message = message;
            messageWindowsInfo.messageMenu.Titel = titel;
            // The MessageMenu gets its text and callbacks before its panel opens, and a second
            // call for the same type rewrites the same panel.
            messageWindowsInfo.messageMenu.Initialize(onConformClick, onCancelClick);

            // If that panel is already current, OpenMenu returns early and fires no open event.
            OpenMenu(messageWindowsInfo.id);

            return messageWindowsInfo.messageMenu;
        }

        #region Private Methods

        /// <summary>
        /// Opening makes this menu the current one; closing the current one leaves none current.
        /// </summary>
        protected virtual void SetMenuState(TutorialInfo menu, MenuState menuState)
        {
            if (menu != null)
            {
                if (menuState == MenuState.Open) currentMenu = menu;
                else if (currentMenu == menu) currentMenu = null;
                // Disable also clears currentMenu when this menu was current, as any state other
                // than Open does.
                menu.MenuState = menuState;

                // Shared with MenuManager: the holder is shown before the Open event runs, so
                // listeners see an active holder, and hidden after the others.
                UnityEngine.Events.UnityEvent stateEvent = menuState == MenuState.Open ? menu.MenuOpen : menuState == MenuState.Disable ? menu.MenuDisable : menu.MenuClosed;
                MenuUtilitys.SetMenuState(menu.Holder.gameObject, menuState, stateEvent);
            }
        }

        protected void MenuChanged(TutorialInfo menu)
        {
            // Handlers run in the order they were added, and an exception in one stops the rest.
            if (OnMenuChanged != null)
                OnMenuChanged(menu);
        }

        #endregion

        protected virtual void OnDestroy()
        {
            // Restores the time scale captured in Start, so a panel's TimeScale doesn't outlive
            // this manager.
            Time.timeScale = resetTimeScale;
        }

        #region MessageWindows
        protected class MessageWindowsInfo
        {
            public string id;
            public MessageMenu messageMenu;
        }
        #endregion

    }
}
