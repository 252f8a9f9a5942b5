/*
 * One day's tile in the daily reward track. DailyRewardsUI fills its texts and icon, sets
 * ButtonIndex, UnlockDelay and OnClick, and drives it through Setstate. Setstate plays the
 * Animator clip for Locked, UnLocked or Collected, staggers it with ButtonIndex, and toggles the
 * claim button and cross. A click on any button in Buttons only counts while the state is
 * UnLocked: it plays a glow tween and the "Claim" trigger, then calls OnClick. Button listeners
 * are added in OnEnable and removed in OnDisable.
 */
using System;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;

namespace WelbeVel.DailyReward
{
    public class DailyRewardCollectButton : MonoBehaviour
    {
        [Header("Text")]
        public Text CollectedText;
        public Text ItemNameText;
        public Text ItemAmountText;
        public Text DayText;

        [Header("Image")]
        public Image BlackAndWhiteOverlay;
        public Image LockImage;
        public Image Glow;
        public Image Icon;
        public Image Cross;

        [Header("Button")]
        public UIButton[] Buttons;
        public GameObject ClaimButton;

        [Header("Animtion")]
        public Animator Animator;

        public Action OnClick;
        public RewardState _currentState;
        protected Tween _animTween;
        protected Tween _glowTween;

        public float UnlockDelay { get; set; }
        public RewardState CurrentState
        {
            get
            {
                return _currentState;
            }
        }
        public int ButtonIndex { get; set; }

        protected virtual void OnEnable()
        {
            if (Glow != null)
            {
                Glow.gameObject.SetActive(false);
            }

            foreach (var item in Buttons)
            {
                if (item != null)
                {
                    item.onClick.AddListener(OnButtonClick);
                }
            }
        }

        protected virtual void OnDisable()
        {
            foreach (var item in Buttons)
            {
                if (item != null)
                {
                    item.onClick.RemoveListener(OnButtonClick);
                }
            }

            // Resetting to None makes the next Setstate after re-enabling replay its animation
            // instead of returning early on an unchanged state.
            _currentState = RewardState.None;
        }

        public void Setstate(RewardState state)
        {
            // Repeating the same state is a no-op, so UpdateUI can call this on every refresh
            // without restarting animations.
            if (_currentState == state)
            {
                return;
            }

            if (_animTween != null)
            {
                _animTween.Kill();
            }

            Animator.StopPlayback();
            switch (state)
            {
                case RewardState.Locked:
                    // Layer -1 with a normalized time of 0 restarts the named state from its
                    // beginning.
                    Animator.Play("LockedButtonAnim", -1, 0);
                    break;
                case RewardState.UnLocked:
                    Animator.Play("LockedButtonAnim", -1, 0);
                    // An unlocking tile first shows the locked pose, then plays "Unlock" after
                    // UnlockDelay in unscaled time. DailyRewardsUI sets that delay to 0.8 s times
                    // the tile's place among the uncollected tiles, so unlocks do not happen all
                    // at once.
                    DOVirtual.DelayedCall(UnlockDelay, () => { Animator.Play("Unlock", -1, 0); }, true).SetUpdate(true);
                    break;
                case RewardState.Collected:
                    Animator.Play("CollectedButtonAnim", -1, 0);
                    break;
            }

            // Offsets each tile's animation by 0.2 per index; for example, index 3 gets 0.6.
            Animator.SetFloat("AnimOffset", ButtonIndex * 0.2f);

            if (ClaimButton != null)
            {
                ClaimButton.SetActive(state == RewardState.UnLocked);
            }

            if (Cross != null)
            {
                Cross.gameObject.SetActive(state == RewardState.Collected);
            }

            _currentState = state;
        }

        public void PlayGlowEffect()
        {
            if (Glow == null)
            {
                return;
            }

            if (_glowTween != null)
            {
                _glowTween.Kill();
            }

            Glow.gameObject.SetActive(true);
            Glow.color = new Color(1, 1, 1, 0);

            // Kills any running glow tween, then fades from alpha 0 to 0.7 in 0.1 s and back to 0
            // over 0.75 s in unscaled time, and hides the glow at the end.
            _glowTween = Glow.DOFade(.7f, .1f).SetUpdate(true).OnComplete(() =>
            {
                _glowTween = Glow.DOFade(0f, .75f).OnComplete(() =>
               {
                   Glow.gameObject.SetActive(false);
               }).SetUpdate(true);
            });
        }

        public void SetItemAmountText(string value)
        {
            if (ItemAmountText != null)
            {
                ItemAmountText.text = value;
            }
        }

        public void SetName(string value)
        {
            if (ItemNameText != null)
            {
                ItemNameText.text = value;
            }
        }

        public void SetIcon(Sprite icon, float scale = 1)
        {
            if (Icon != null)
            {
                Icon.sprite = icon;
                Icon.transform.localScale = new Vector3(scale, scale, scale);
            }
        }

        public void SetDay(int value)
        {
            if (DayText != null)
            {
                // Shows the localized "GemMine/Day" term, a space and the day number.
                DayText.text = ScriptLocalization.Get("GemMine/Day") + " " + value;
            }
        }

        protected void OnButtonClick()
        {
            // Clicks on locked or collected tiles, or with no OnClick subscriber, do nothing.
            if (CurrentState == RewardState.UnLocked && OnClick != null)
            {
                PlayGlowEffect();
                Animator.SetTrigger("Claim");
                OnClick();
            }
        }
    }
}
