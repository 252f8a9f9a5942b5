/*
 * Drives one reward slot in the gem mine UI. Setstate records the reward state and plays the
 * Animator transition, delayed by UnlockDelay for anything except Collected. The Set* methods fill
 * whichever text and image fields are assigned. A click runs the glow and the OnClick callback,
 * but only while the slot is UnLocked. Tweens are kept in fields so that a new call can kill one
 * still running.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;

namespace WelbeVel.GemMine
{
    public class GemMineCollectButton : MonoBehaviour
    {
        public float UnlockDelay { get; set; }
        public RewardState CurrentState { get; protected set; }
        public int ButtonIndex { get; set; }

        [Header("Text")]
        public Text CollectText;
        public Text CollectedText;
        public Text GemAmountText;
        public Text ItemNameText;
        public Text ItemAmountText;
        public Text GoldAmountText;

        [Header("Image")]
        public Image BlackAndWhiteOverlay;
        public Image LockImage;
        public Image GemIcon;
        public Image Icon;
        public Image Glow;

        [Header("Button")]
        public UIButton Button;

        [Header("Animtion")]
        public Animator Animator;
        public Action OnClick;

        protected Tween _animTween;
        protected Tween _glowTween;

        protected virtual void OnEnable()
        {
            if (Glow != null)
                Glow.gameObject.SetActive(false);

            // Listener is added on enable and removed on disable, so re-enabling never registers
            // it twice.
            if (Button != null)
                Button.onClick.AddListener(OnButtonClick);
        }
        protected virtual void OnDisable()
        {
            if (Button != null)
                Button.onClick.RemoveListener(OnButtonClick);
        }

        public void Setstate(RewardState state)
        {
            // Kills a delayed unlock still pending from a previous call so it can't overwrite the
            // new state.
            if (_animTween != null)
                _animTween.Kill();

            if (Animator != null)
            {
                if (Animator.GetInteger("State") != (int)state)
                {
                    // Collected is applied at once. Other states are applied after UnlockDelay.
                    if (state == RewardState.Collected)
                    {
                        Animator.SetInteger("State", (int)state);
                    }
                    else
                    {
                        // Every slot except the first is forced back to state 0 first, so the
                        // transition into the new state replays after the delay.
                        if (ButtonIndex != 0)
                            Animator.SetInteger("State", 0);

                        _animTween = DOVirtual.DelayedCall(UnlockDelay, () =>
                        {
                            if (Animator != null)
                                Animator.SetInteger("State", (int)state);
                        });
                    }
                }
                // Staggers slots by index: slot 3 gets offset 0.6.
                Animator.SetFloat("AnimOffset", ButtonIndex * 0.2f);
            }

            // Recorded at once even when the Animator change is still delayed, so clicks follow
            // this value, not the animation.
            CurrentState = state;
        }

        public void PlayGlowEffect()
        {
            if (Glow == null)
                return;

            if (_glowTween != null)
                _glowTween.Kill();

            Glow.gameObject.SetActive(true);
            Glow.color = new Color(1, 1, 1, 0);

            // Fades in to 0.7 alpha over 0.1s, then out to 0 over 0.75s, then hides. Both tweens
            // run on unscaled time, so they play while the game is paused.
            _glowTween = Glow.DOFade(0.7f, 0.1f).SetUpdate(true).OnComplete(() =>
             {
                 _glowTween = Glow.DOFade(0, 0.75f).OnComplete(() =>
                 {
                     Glow.gameObject.SetActive(false);
                 }).SetUpdate(true);
             });
        }

        public void SetGemAmount(int value)
        {
            if(GemAmountText != null)
            {
                GemAmountText.text = value.ToString();
            }
        }

        public void SetItemAmountText(string value)
        {
            if(ItemAmountText != null)
            {
                ItemAmountText.text = value;
            }
        }

        public void SetName(string value)
        {
            if(ItemNameText != null)
            {
                ItemNameText.text = value;
            }
        }

        public void SetIcon(Sprite icon)
        {
            if(Icon != null)
            {
                Icon.sprite = icon;
            }
        }

        public void SetGoldAmount(int value)
        {
            if(GoldAmountText != null)
            {
                GoldAmountText.text = "+" + value.ToString();
            }
        }

        protected void OnButtonClick()
        {
            // Clicks in any other state, or with no callback set, do nothing.
            if (CurrentState == RewardState.UnLocked && OnClick != null)
            {
                PlayGlowEffect();
                OnClick();
            }
        }
    }
}
