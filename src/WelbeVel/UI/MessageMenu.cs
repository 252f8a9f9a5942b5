using System;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Tutorial;

namespace WelbeVel.UI
{
    /// <summary>
    /// A message window of one MessageType, filled and opened by MessageBox. Either answer closes
    /// the window first, then runs the callback given for it.
    /// </summary>
    public class MessageMenu : MonoBehaviour
    {
        public MessageType MessageType;
        public Text TitelText;
        public Text MessageText;
        public UIButton ConfirmButton;
        public UIButton CancelButton;

        /// <summary>
        /// The Id of the menu entry that holds this window; set by the menu manager.
        /// </summary>
        public string MenuId { get; set; }

        protected Action _onConfirm;
        protected Action _onCancel;

        public string Titel
        {
            get { return TitelText != null ? TitelText.text : string.Empty; }
            set { if (TitelText != null) TitelText.text = value; }
        }

        public string Message
        {
            get { return MessageText != null ? MessageText.text : string.Empty; }
            set { if (MessageText != null) MessageText.text = value; }
        }

        protected virtual void Awake()
        {
            if (ConfirmButton != null) ConfirmButton.onClick.AddListener(Confirm);
            if (CancelButton != null) CancelButton.onClick.AddListener(Cancel);
        }

        public virtual void Initialize(Action onConfirm, Action onCancel)
        {
            _onConfirm = onConfirm;
            _onCancel = onCancel;
        }

        protected void Confirm()
        {
            Answer(_onConfirm);
        }

        protected void Cancel()
        {
            Answer(_onCancel);
        }

        protected virtual void Answer(Action callback)
        {
            _onConfirm = null;
            _onCancel = null;
            Close();
            if (callback != null)
            {
                callback();
            }
        }

        // Closed through the manager whose menu entry holds this window.
        protected void Close()
        {
            MenuManager menuManager = MenuManager.Instance;
            MenuInfo menu = menuManager != null ? menuManager.GetMenuInfo(MenuId) : null;
            TutorialMenuManager tutorial = TutorialMenuManager.Instance;
            if (menu != null && menu.MenuRect == transform)
            {
                menuManager.CloseMenu(MenuId);
            }
            else if (tutorial != null && tutorial.GetTutorialInfo(MenuId) != null)
            {
                tutorial.CloseMenu(MenuId);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
