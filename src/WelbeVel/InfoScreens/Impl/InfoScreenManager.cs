/*
 * Single shared manager that remembers which overlay state is current and shows or hides it on
 * request; Toggle flips between the two.
 */
using WelbeVel.InfoScreens.Api;
using WelbeVel.States.Api;
using WelbeVel.States.Impl.Unity;

namespace WelbeVel.InfoScreens.Impl
{
    public class InfoScreenManager : StateMachineBase, IShowable
    {
        private static InfoScreenManager _instance;

        protected bool _isShowing;

        public static InfoScreenManager Instance
        {
            get { return _instance; }
        }

        public bool IsShowing
        {
            get { return _isShowing; }
        }

        protected virtual void Awake()
        {
            // The first instance to wake keeps Instance, and any later one destroys its own
            // GameObject; Instance stays null until one has woken.
            if (_instance != null)
            {
                Destroy(gameObject);
                return;
            }

            _instance = this;
        }

        public void Toggle()
        {
            if (!_isShowing)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        public virtual void Show()
        {
            _isShowing = true;
            SwitchState(_currentState);
        }

        public virtual void Hide()
        {
            _isShowing = false;
            // The overlay is exited but stays current, so the next Show re-enters it.
            if (_currentState != null) _currentState.Exit();
        }

        public virtual void SetCurrentState(IState state)
        {
            // Only stores the state; it is not entered until the next Show.
            _currentState = state;
        }
    }
}
