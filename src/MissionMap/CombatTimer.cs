/*
 * Drives a combat timer bar from map events and shows the combat icons only while time remains.
 * The icons are hidden each time the component is enabled.
 */
using UnityEngine;
using WelbeVel.UI;

namespace MissionMap
{
    public class CombatTimer : MonoBehaviour
    {
        public UnityEngine.UI.Image combatTimerBar;

        public UnityEngine.UI.Image[] combatIcons;

        Color colorTransparent = new Color(1f, 1f, 1f, 0f);
        Color colorVisible = new Color(1f, 1f, 1f, 1f);
        private void OnEnable()
        {
            MissionMapEvents.OnUpdateCombatTimer += OnUpdateCombatTimer;
            for (int i = 0; i < combatIcons.Length; i++)
            {
                combatIcons[i].color = colorTransparent;
            }
        }

        private void OnDisable()
        {
            MissionMapEvents.OnUpdateCombatTimer -= OnUpdateCombatTimer;
        }

        private void OnUpdateCombatTimer(float time)
        {
            // The incoming time is used directly as the fill fraction, so callers pass values on
            // the 0 to 1 scale.
            combatTimerBar.fillAmount = time;
            // Zero or negative time hides every icon; any positive value shows them all, tinted
            // white.
            if (time <= 0)
            {
                for (int i = 0; i < combatIcons.Length; i++)
                {
                    combatIcons[i].color = colorTransparent;
                }
            }
            else
            {
                for (int i = 0; i < combatIcons.Length; i++)
                {
                    combatIcons[i].color = colorVisible;
                }
            }
        }
    }
}
