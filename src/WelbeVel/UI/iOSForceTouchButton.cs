using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace WelbeVel.UI
{
    /// <summary>
    /// Force touch on a button (added on iOS only). No touch pressure is read: how long the press
    /// was held stands for it, as with Haptic Touch. A release after HardPressTime reports Hard,
    /// after LightPressTime Light (OnForceClick); a shorter press reports OnClick.
    /// </summary>
    public class iOSForceTouchButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public float LightPressTime = 0.4f;
        public float HardPressTime = 0.8f;

        public Action OnClick;
        public Action<EiOSTouchType> OnForceClick;

        protected bool _down;
        protected float _downTime;

        public void OnPointerDown(PointerEventData eventData)
        {
            _down = true;
            _downTime = Time.unscaledTime;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!_down)
            {
                return;
            }
            _down = false;
            float held = Time.unscaledTime - _downTime;
            EiOSTouchType touch = held >= HardPressTime ? EiOSTouchType.Hard : held >= LightPressTime ? EiOSTouchType.Light : EiOSTouchType.None;
            if (touch == EiOSTouchType.None)
            {
                if (OnClick != null) OnClick();
            }
            else if (OnForceClick != null)
            {
                OnForceClick(touch);
            }
        }
    }
}
