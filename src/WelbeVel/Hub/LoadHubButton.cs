/*
 * Button that loads the menu scene, first restoring the global time scale so that a paused or
 * slowed state does not carry into it.
 */
using WelbeVel.UI;
using UnityEngine;
using UnityEngine.Events;

namespace WelbeVel.Hub
{
    [RequireComponent(typeof(UIButton))]
    public class LoadHubButton : MonoBehaviour
    {

        protected UIButton _button;

        protected virtual void Awake()
        {
            _button = GetComponent<UIButton>();
            _button.onClick.AddListener(OnClick);
        }

        protected virtual void OnClick()
        {
            Time.timeScale = 1f;
            LoadInScenes.Instance.LoadMenu();
        }
    }
}
