/*
 * Lets a UI slider set the game's time scale, and treats a value of zero as pausing the map. The
 * slider is synced back to Time.timeScale on enable, and again whenever the startup menu becomes
 * the current menu.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;

namespace MissionMap
{
    public class TimeSlider : MonoBehaviour
    {
        private Slider slider;

        /// <summary>
        /// paused records whether MapPaused(true) was the last event sent, so each pause or resume
        /// is raised once per change and not on every slider move.
        /// </summary>
        private bool paused;
        private float pausedTimeValue;
        private int count;

        private void OnEnable()
        {
            slider = GetComponent<Slider>();
            slider.value = Time.timeScale;

            MenuManager.Instance.OnMenuChanged += OnMenuChanged;
        }

        private void OnDisable()
        {
            MenuManager.Instance.OnMenuChanged -= OnMenuChanged;
        }

        private void OnMenuChanged(MenuInfo menuInfo)
        {
            if (menuInfo != null && menuInfo.Name == MenuManager.Instance.StartupMenu)
            {
                slider.value = Time.timeScale;
            }
        }

        /// <summary>
        /// Example: moving from 1 to 0 raises MapPaused(true); from 0 to 0.5 raises
        /// MapPaused(false); from 0.5 to 2 raises nothing. Each move sets the time scale.
        /// </summary>
        public void OnTimeChanged()
        {
            if (slider.value == 0)
            {
                if(!paused)
                {
                    MissionMapEvents.MapPaused(true);
                    paused = true;
                }
            }
            else if(paused)
            {
                MissionMapEvents.MapPaused(false);
                paused = false;
            }

            Time.timeScale = slider.value;
        }
    }
}
