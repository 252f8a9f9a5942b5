using UnityEngine;
using UnityEngine.Events;

namespace WelbeVel.UI
{
    /// <summary>
    /// One entry of MenuManager.Menus, the counterpart of TutorialInfo: Id is what OpenMenu and
    /// CloseMenu look up, Name what listeners of OnMenuChanged compare (the same in the data).
    /// </summary>
    [System.Serializable]
    public class MenuInfo
    {
        public string Id;
        public string Name;
        public RectTransform MenuRect;

        [Space] // State
        public UnityEvent MenuOpen;
        public UnityEvent MenuDisable;
        public UnityEvent MenuClosed;

        /// <summary>
        /// Applied to Time.timeScale while this menu is the current one (the startup menu uses
        /// MenuManager.DefaultTimeScale instead).
        /// </summary>
        public float TimeScale = 1;

        public MenuState MenuState { get; set; }
    }
}
