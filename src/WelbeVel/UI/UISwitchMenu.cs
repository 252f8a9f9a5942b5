using UnityEngine;
using UnityEngine.Events;

namespace WelbeVel.UI
{
    /// <summary>
    /// Tabs: the UIButtons of the group switch between the Menus panels; only the selected
    /// panel is shown and OnIndexChanged reports each selection.
    /// </summary>
    public class UISwitchMenu : UIToggleGroup
    {
        /// <summary>
        /// Tab indices of the score screen.
        /// </summary>
        public enum MenuPanel
        {
            CurrentMatch = 2
        }

        public RectTransform[] Menus;
        public UnityEvent<int> OnIndexChanged = new UnityEvent<int>();

        public override void SetSelection(int index)
        {
            _selectedIndex = index;
            SetMenusActive(true);
            base.SetSelection(index);
            OnIndexChanged.Invoke(index);
        }

        /// <summary>
        /// false hides every panel; true shows the selected one again.
        /// </summary>
        public void SetMenusActive(bool value)
        {
            if (Menus == null)
            {
                return;
            }
            for (int i = 0; i < Menus.Length; i++)
            {
                if (Menus[i] != null) Menus[i].gameObject.SetActive(value && i == _selectedIndex);
            }
        }

        public void SetButtonsActive(bool value)
        {
            if (UIButtons == null)
            {
                return;
            }
            foreach (UIButton button in UIButtons)
            {
                if (button != null) button.gameObject.SetActive(value);
            }
        }
    }
}
