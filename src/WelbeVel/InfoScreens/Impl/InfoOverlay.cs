/*
 * Overlay that shows or hides one InfoScreen through a two-state machine and registers itself as
 * InfoScreenManager's current state. Shortly after each enable, it registers itself and matches
 * its visibility to the manager's IsShowing; disabling hides it. As an IState, entering shows it
 * and exiting hides it, which is how the manager's Show and Hide reach it. Showing also reports
 * the screen to analytics when an ID is set.
 */
using System.Collections;
using UnityEngine;
using WelbeVel.Analytics;
using WelbeVel.InfoScreens.Api;
using WelbeVel.States.Api;
using WelbeVel.States.Impl;
using WelbeVel.States.Impl.Unity;

namespace WelbeVel.InfoScreens.Impl
{
    public class InfoOverlay : StateMachineBase, IShowable, IState
    {
        public const int HideValue = 0;
        public const int ShowValue = 1;

        public InfoScreen Screen;
        public string AnalyticsScreenID;

        protected bool _isShowing;
        protected IScreen _screen;

        public bool IsShowing
        {
            get { return _isShowing; }
        }

        protected virtual void Awake()
        {
            if (Screen == null)
            {
                throw new System.NullReferenceException("Screen");
            }

            _screen = Screen.GetComponent<IScreen>();

            // The states are added hide first and show second, the same order as HideValue and
            // ShowValue.
            HideState hideState = new HideState(_screen);
            ShowState showState = new ShowState(_screen);

            AddState(hideState);
            AddState(showState);
        }

        protected virtual void OnEnable()
        {
            StartCoroutine("DelayCall");
        }

        protected virtual void OnDisable()
        {
            if (_isShowing)
            {
                Hide();
            }
        }

        private IEnumerator DelayCall()
        {
            // Registration runs only after two end-of-frame waits, not during OnEnable itself.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            DelayedCall();
        }

        protected virtual void DelayedCall()
        {
            InfoScreenManager.Instance.SetCurrentState(this);

            if (InfoScreenManager.Instance.IsShowing)
            {
                if (!_isShowing)
                {
                    Show();
                }
            }
            else
            {
                if (_isShowing)
                {
                    Hide();
                }
            }
        }

        public virtual void Hide()
        {
            _isShowing = false;
            SwitchState(HideValue);
        }

        public virtual void Show()
        {
            _isShowing = true;
            SwitchState(ShowValue);

            // Analytics
            if (!string.IsNullOrEmpty(AnalyticsScreenID))
            {
                AnalyticsManager.CreateScreen(AnalyticsScreenID);
            }
        }

        public virtual void Enter()
        {
            Show();
        }

        public virtual void Execute()
        {
        }

        public virtual void Exit()
        {
            Hide();
        }
    }
}
