/*
 * Serializable data for one tutorial panel, looked up by Id: its Holder, its state events and the
 * Time.timeScale applied while it is open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using WelbeVel.UI;

namespace WelbeVel.Tutorial
{
    [System.Serializable]
    public class TutorialInfo
    {
        public string Id;
        public string Name;
        public RectTransform Holder;

        [Space] // State
        public UnityEvent MenuOpen;
        public UnityEvent MenuDisable;
        public UnityEvent MenuClosed;

        public float TimeScale = 1;

        public MenuState MenuState { get; set; }
    }
}
