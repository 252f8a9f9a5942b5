/*
 * Overlay with a backdrop screen and a list of pages, showing one page at a time, with Next and
 * Prev stepping between them. Four states drive it: the overlay's hide and show, plus one hide
 * state and one show state that are pointed at the current page. Show resets to the first page,
 * and Hide hides the current page and then the overlay. Half a second after each enable, it
 * registers itself as InfoScreenManager's current state without changing its own visibility.
 */
using UnityEngine;
using WelbeVel.InfoScreens.Api;
using WelbeVel.States.Api;
using WelbeVel.States.Impl;
using WelbeVel.States.Impl.Unity;

namespace WelbeVel.InfoScreens.Impl
{
    public class InfoOverlayMultipleScreens : StateMachineBase, IShowable, IState, INext, IPrev
    {
        /// <summary>
        /// These indices match the order in which Awake adds the states: overlay hide, overlay
        /// show, page hide, page show.
        /// </summary>
        public const int HideOverlay = 0;
        public const int ShowOverlay = 1;
        public const int HideScreen = 2;
        public const int ShowScreen = 3;

        public InfoScreen OverlayScreen;
        public InfoScreen[] Screens;

        protected int _index;
        protected bool _isShowing;
        protected IScreen[] _screens;
        protected IScreen _currentScreen;
        protected IScreen _overlayScreen;

        protected HideState _hideState;
        protected ShowState _showState;

        public bool IsShowing
        {
            get { return _isShowing; }
        }

        protected virtual void Awake()
        {
            if (OverlayScreen == null)
            {
                throw new System.NullReferenceException("OverlayScreen");
            }

            _overlayScreen = OverlayScreen.GetComponent<IScreen>();

            if (Screens == null)
            {
                throw new System.NullReferenceException("Screens");
            }

            if (Screens.Length == 0)
            {
                throw new System.IndexOutOfRangeException("Screens");
            }

            _screens = new IScreen[Screens.Length];

            for (int i = 0; i < Screens.Length; i++)
            {
                InfoScreen screen = Screens[i];

                // A slot stays null where its screen is missing or has no IScreen component.
                if (screen != null)
                {
                    IScreen infoScreen = screen.GetComponent<IScreen>();

                    if (infoScreen != null)
                    {
                        _screens[i] = infoScreen;
                    }
                }
            }

            HideState hideOverlay = new HideState(_overlayScreen);
            ShowState showOverlay = new ShowState(_overlayScreen);
            // _index is still 0 here, so both page states start on the first page.
            _hideState = new HideState(_screens[_index]);
            _showState = new ShowState(_screens[_index]);

            AddState(hideOverlay);
            AddState(showOverlay);
            AddState(_hideState);
            AddState(_showState);
        }

        protected virtual void OnEnable()
        {
            Invoke("DelayedCall", 0.5f);
        }

        protected void DelayedCall()
        {
            InfoScreenManager.Instance.SetCurrentState(this);
        }

        protected void KeepInBounds()
        {
            // Clamps instead of wrapping: with 3 pages, Next from index 2 gives 3, which is
            // clamped back to 2, so the same page is hidden and shown again.
            _index = Mathf.Clamp(_index, 0, Screens.Length - 1);
        }

        protected void SwitchScreen()
        {
            // Hiding happens before SetScreen, so the hide state still holds the previous page
            // when it is entered.
            SwitchState(HideScreen);

            _currentScreen = _screens[_index];
            _hideState.SetScreen(_currentScreen);
            _showState.SetScreen(_currentScreen);

            SwitchState(ShowScreen);
        }

        public virtual void Hide()
        {
            _isShowing = false;
            SwitchState(_hideState);
            SwitchState(HideOverlay);
        }

        public virtual void Show()
        {
            _isShowing = true;
            _index = 0;
            SwitchScreen();
            SwitchState(ShowOverlay);
            SwitchState(_showState);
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

        public virtual void Next()
        {
            ++_index;
            KeepInBounds();
            SwitchScreen();
        }

        public virtual void Prev()
        {
            --_index;
            KeepInBounds();
            SwitchScreen();
        }
    }
}
