/*
 * Opens the MoreGamesManager when the UIButton on the same object is clicked. The listener is
 * added in Awake, and all listeners on that button are removed on destroy.
 */
using UnityEngine;
using WelbeVel.UI;

namespace WelbeVel.MoreGames
{
    [RequireComponent(typeof(UIButton))]
    public class MoreGamesButtonVGUI : MonoBehaviour
    {
        protected UIButton UIButton;

        protected virtual void Awake()
        {
            UIButton = GetComponent<UIButton>();
            UIButton.onClick.AddListener(OnClick);
        }

        protected virtual void OnDestroy()
        {
            UIButton.onClick.RemoveAllListeners();
        }

        public void OnClick()
        {
            Singleton<MoreGamesManager>.Instance.Show();
        }
    }
}
