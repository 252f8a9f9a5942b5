using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace WelbeVel.UI
{
    /// <summary>
    /// The menu state change shared by MenuManager, TutorialMenuManager and panels shown outside
    /// them: shows or hides the menu object, runs the state's UnityEvent and tells the menu's
    /// IMenuOpen / IMenuDisable / IMenuClose / IMenuEffect components.
    /// </summary>
    public static class MenuUtilitys
    {
        // Menus whose hiding waits for IMenuEffect components, with how many are still running.
        private static readonly Dictionary<GameObject, int> closing = new Dictionary<GameObject, int>();

        public static void SetMenuActive(GameObject menu, bool value)
        {
            SetMenuState(menu, value ? MenuState.Open : MenuState.Close, null);
        }

        /// <summary>
        /// Open activates the object before its event and components run; Disable and Close run
        /// the event, hide the object (once every IMenuEffect that asks to be waited for has
        /// finished), then tell the components.
        /// </summary>
        public static void SetMenuState(GameObject menu, MenuState state, UnityEvent stateEvent)
        {
            if (menu == null)
            {
                return;
            }

            IMenuEffect[] effects = menu.GetComponents<IMenuEffect>();
            if (state == MenuState.Open)
            {
                closing.Remove(menu);
                menu.SetActive(true);
                if (stateEvent != null) stateEvent.Invoke();
                foreach (IMenuOpen item in menu.GetComponents<IMenuOpen>()) item.MenuOpen();
                foreach (IMenuEffect effect in effects) effect.MenuOpen();
                return;
            }

            if (stateEvent != null) stateEvent.Invoke();

            int waiting = 0;
            foreach (IMenuEffect effect in effects)
            {
                if (effect.WaitforEffectToFinish) waiting++;
            }
            if (waiting > 0)
            {
                closing[menu] = waiting;
            }
            foreach (IMenuEffect effect in effects)
            {
                if (effect.WaitforEffectToFinish)
                {
                    Action<IMenuEffect> done = null;
                    done = e =>
                    {
                        e.OnEffectFinish -= done;
                        EffectFinished(menu);
                    };
                    effect.OnEffectFinish += done;
                }
                if (state == MenuState.Disable) effect.MenuDisable(); else effect.MenuClose();
            }
            if (waiting == 0)
            {
                menu.SetActive(false);
            }

            if (state == MenuState.Disable)
            {
                foreach (IMenuDisable item in menu.GetComponents<IMenuDisable>()) item.MenuDisable();
            }
            else
            {
                foreach (IMenuClose item in menu.GetComponents<IMenuClose>()) item.MenuClose();
            }
        }

        // A menu opened again before its effects finished is left shown.
        private static void EffectFinished(GameObject menu)
        {
            int left;
            if (!closing.TryGetValue(menu, out left))
            {
                return;
            }
            if (--left > 0)
            {
                closing[menu] = left;
                return;
            }
            closing.Remove(menu);
            if (menu != null)
            {
                menu.SetActive(false);
            }
        }
    }
}
