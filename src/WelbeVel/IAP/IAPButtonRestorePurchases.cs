/*
 * Wires a restore-purchases button: on Start it finds the UIButton (its own component when the
 * field is empty) and routes clicks to IAPManager.RestorePurchases. When DisableIfNotIOS is true,
 * Start also deactivates the GameObject.
 */
using UnityEngine;
using UnityEngine.Events;
using WelbeVel.UI;

namespace WelbeVel.IAP
{

    public class IAPButtonRestorePurchases : MonoBehaviour
    {
        public UIButton Button;
        public BoolEvent DisableEventIOS;
        public bool DisableIfNotIOS = true;

        protected virtual void Start()
        {
            if (Button == null)
            {
                Button = GetComponent<UIButton>();
            }
            if (Button != null)
            {
                Button.onClick.AddListener(OnPointerClick);
            }
            if (DisableIfNotIOS)
            {
                // This runs whenever the flag is true; no platform is checked here.
                gameObject.SetActive(false);
            }
        }

        public void OnPointerClick()
        {
            Singleton<IAPManager>.Instance.RestorePurchases();
        }
    }

    [System.Serializable]
    public class BoolEvent : UnityEvent<bool> { }
}
