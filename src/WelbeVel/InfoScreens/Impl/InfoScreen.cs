/*
 * Screen whose visibility is its GameObject's active state: Show activates it, Hide deactivates
 * it, and IsShowing reports the last call rather than reading the object.
 */
using UnityEngine;
using WelbeVel.InfoScreens.Api;

namespace WelbeVel.InfoScreens.Impl
{
    public class InfoScreen : MonoBehaviour, IScreen, IShowable
    {
        protected bool _isShowing;

        public bool IsShowing
        {
            get { return _isShowing; }
        }

        public virtual void Hide()
        {
            _isShowing = false;
            gameObject.SetActive(_isShowing);
        }

        public virtual void Show()
        {
            _isShowing = true;
            gameObject.SetActive(_isShowing);
        }
    }
}
