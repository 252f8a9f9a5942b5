using UnityEngine;
using UnityEngine.Events;
using WelbeVel.UI;

namespace WelbeVel.MoreGames
{
    /// <summary>
    /// The cross-promotion screen: Show opens Panel (the back key or CloseButton closes it) and
    /// raises OnShow, closing raises OnClose. No catalogue of other games is fetched (no network),
    /// so the panel lists none.
    /// </summary>
    public class MoreGamesManager : Singleton<MoreGamesManager>
    {
        public GameObject Panel;
        public UIButton CloseButton;

        public UnityEvent OnShow = new UnityEvent();
        public UnityEvent OnClose = new UnityEvent();

        protected bool _showing;

        protected override void Ini()
        {
            if (CloseButton != null)
            {
                CloseButton.onClick.AddListener(Close);
            }
            if (Panel != null)
            {
                Panel.SetActive(false);
            }
        }

        public void Show()
        {
            if (_showing)
            {
                return;
            }
            _showing = true;
            if (Panel != null)
            {
                Panel.SetActive(true);
            }
            Singleton<EscapeHandler>.Instance.Register((int)EscapeHandler.Priority.Dialogs, Close);
            OnShow.Invoke();
        }

        protected void Close()
        {
            if (!_showing)
            {
                return;
            }
            _showing = false;
            if (Panel != null)
            {
                Panel.SetActive(false);
            }
            Singleton<EscapeHandler>.Instance.UnRegister((int)EscapeHandler.Priority.Dialogs);
            OnClose.Invoke();
        }
    }
}
