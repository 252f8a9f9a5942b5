/*
 * Base for stat panels that copy health and crew values onto any number of bar images and texts.
 * Health bars tween to their new fill. A bar at or below one quarter starts its own looping red
 * pulse, and the pulse stops and the start color returns once the bar is above a quarter again.
 * Crew values are kept so a language change can rebuild the localized crew text. Subclasses call
 * HealthChanged and CrewChanged and may override the virtual Unity methods.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;

namespace WelbeVel.UI
{
    public class Status : MonoBehaviour
    {
        #region Variables
        [Header("Stats")]
        public Image[] HealthBar;
        public Image[] CrewBar;
		public Text[] CrewText;

        public Text[] Level;


        protected Tween[] dangerTween;

        protected Color startColor;
		protected float currentCrew;
		protected int maxCrew;
        #endregion

        #region Unity Methods
        protected virtual void Awake()
        {
            // All bars are reset to the first bar's color, so HealthBar needs at least one entry.
            startColor = HealthBar[0].color;
			// One pulse slot per health bar, matched by index.
			dangerTween = new Tween[HealthBar.Length];
			EventManager.OnLanguageChanged += EventManager_OnLanguageChanged;
        }

		protected virtual void OnDestroy()
        {
			EventManager.OnLanguageChanged -= EventManager_OnLanguageChanged;
		}
		
		protected virtual void EventManager_OnLanguageChanged()
        {
			CrewChanged (currentCrew, maxCrew);
		}
		
		protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }
        #endregion

        #region Event Methods
        protected virtual void HealthChanged(float value)
        {
            for(int i = 0; i < HealthBar.Length; i++)
            {
				// The fill animates over half a second, so the threshold checks below read the
				// fill before this change. A bar going from 0.3 to 0.2 starts pulsing only on the
				// next call.
				HealthBar[i].DOFillAmount(value, 0.5f);

                if (HealthBar[i].fillAmount > 0.25f)
                    if(HealthBar[i].color != startColor)
                        HealthBar[i].color = startColor;

                if (HealthBar[i].fillAmount <= 0.25f)
                {
                    // A new pulse starts only if this bar has none playing. It loops forever,
                    // fading between the current color and red.
                    if(dangerTween[i] == null || !dangerTween[i].IsPlaying())
                        dangerTween[i] = HealthBar[i].DOColor(Color.red, 0.5f).SetLoops(-1, LoopType.Yoyo);
                }
                else if(dangerTween[i] != null)
                {
                    // Rewind returns the color to where the pulse began before Kill stops it.
                    dangerTween[i].Rewind();
                    dangerTween[i].Kill();
                }
            }
        }

        /// <summary>
        /// Stops every pulse and puts the start color back on all health bars.
        /// </summary>
        protected void ResetDangerTween()
        {
            for(int i = 0; i < dangerTween.Length; i++)
            {
                if(dangerTween[i] != null)
                {
                    dangerTween[i].Rewind();
                    dangerTween[i].Kill();
                }
            }
            
            for(int i = 0; i < HealthBar.Length; i++)
            {
                if(HealthBar[i].color != startColor)
                    HealthBar[i].color = startColor;
            }
        }

        protected virtual void CrewChanged(float value, int max)
        {
			// Stored so EventManager_OnLanguageChanged can redraw the text in the new language.
			currentCrew = value;
			maxCrew = max;
            for(int i = 0; i < CrewBar.Length; i++)
			{
	            if (CrewBar[i] != null)
	                CrewBar[i].DOFillAmount(value, 0.5f);
			}
			for(int i = 0; i < CrewText.Length; i++)
            {
                if (CrewText[i] != null)
                    CrewText[i].text = ScriptLocalization.Get("Header/Crew") + ": " + Mathf.RoundToInt(value * max) + "/" + max;
            }
        }
        #endregion
    }
}
