/*
 * Shows a wheel's spin count as text, switching to EmptyColor at zero, and can hide a badge object
 * when there are no spins. Awake finds a wheel in the scene if none is assigned and runs its
 * free-spin check. OnEnable subscribes to OnSpinChanged and refreshes at once, and OnDisable
 * unsubscribes, so the display tracks every count change while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.SpinTheWheel{
    public class SpinWheelNotification : MonoBehaviour{

        #region Variables
        public Text NotificationText;

        public GameObject NotificationObject;

        public SpinTheWheelBase SpinTheWheelObject;

        public bool HideIfZero = false;

        public Color NormalColor = Color.white, EmptyColor = Color.red;
        #endregion

        #region MonoBehaviour
        protected virtual void Awake(){
            if(SpinTheWheelObject == null){
                // FindObjectOfType returns null when no active wheel exists, and the calls below
                // would then throw.
                SpinTheWheelObject = FindObjectOfType<SpinTheWheelBase>();
            }
            // Grants any pending daily spin before the first display.
            SpinTheWheelObject.TryToAddFreeDailySpin();
        }

        protected virtual void OnEnable(){
            SpinTheWheelObject.OnSpinChanged += UpdateNotification;
            UpdateNotification();
        }

        protected virtual void OnDisable(){
            SpinTheWheelObject.OnSpinChanged -= UpdateNotification;
        }
        #endregion

        #region UI
        protected virtual void UpdateNotification(){
            if(NotificationText != null){
                NotificationText.text = SpinTheWheelObject.SpinCount.ToString();
                NotificationText.color = (SpinTheWheelObject.SpinCount > 0) ? NormalColor : EmptyColor;
            }

            // With HideIfZero false, the object's visibility is left as it is. With it true, the
            // object shows only while the count is above zero.
            if(NotificationObject != null && HideIfZero){
                NotificationObject.SetActive(SpinTheWheelObject.SpinCount > 0);
            }
        }
        #endregion
    }
}
