/*
 * Opens the daily reward menu about one second after this object wakes, if DailyRewardsUI reports
 * an unlocked reward. A static flag limits this to once until Reset clears it.
 */
using DG.Tweening;
using UnityEngine;
using WelbeVel.UI;

namespace WelbeVel.DailyReward
{
    public class DailyRewardInitialize : MonoBehaviour
    {
        public DailyRewardsUI DailyRewardsUI;

        public float DelayTime = 1f;

        /// <summary>
        /// Being static, the flag is shared by every instance and survives scene changes, so later
        /// Awakes skip the check until Reset sets it back to false.
        /// </summary>
        public static bool _showOnlyOnes;
        protected Tween _openMenuDelay;

        public virtual void Reset()
        {
            if (_openMenuDelay != null)
            {
                _openMenuDelay.Kill();
            }
            _showOnlyOnes = false;
            MenuManager.Instance.CloseMenu(DailyRewardsUI.DailyRewardMenuName);
        }

        protected virtual void Awake()
        {
            if (DailyRewardsUI == null)
            {
                DailyRewardsUI = FindObjectOfType<DailyRewardsUI>();
            }

            if (DailyRewardsUI == null)
            {
                return;
            }

            if (!_showOnlyOnes && DailyRewardsUI.CheckRewardsState())
            {
                _showOnlyOnes = true;
                // The delay runs in unscaled time, and MenuManager is checked again in case it no
                // longer exists when the call fires.
                _openMenuDelay = DOVirtual.DelayedCall(1f, () =>
                {
                    if (MenuManager.Instance != null)
                    {
                        MenuManager.Instance.OpenMenu(DailyRewardsUI.DailyRewardMenuName);
                    }
                }, true).SetUpdate(true);
            }
        }
    }
}
