/*
 * A treasure button that forwards clicks to OnClick only while marked active, swapping between the
 * Active and InActive sprite sets and showing progress through TimeImage's fill. DoPulse plays an
 * expanding, fading pulse with a sound, then does nothing further until Pulsed is reset from
 * outside.
 */
namespace WelbeVel.Hub {
    using System;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;
    using Audio;
    using UI;

    [RequireComponent(typeof(UIButton))]
    public class GemMineTreasureButton : MonoBehaviour {
        public bool IsActive {
            get;
            protected set;
        }

        public bool Pulsed {
            get;
            set;
        }

        [HeaderAttribute("Button")]
        public UIButton UIButton;

        [HeaderAttribute("Image")]
        public Image BackGroundImage, TreasureImage, TimeImage, PulseImage;

        [HeaderAttribute("Sprite")]
        public TreasureInfo Active, InActive;

        [HeaderAttribute("Audio")]
        public AudioClip PulseSound;

        public Action OnClick;

        protected virtual void OnEnable() {
            // Adding here and removing in OnDisable avoids stacking listeners across enable
            // cycles.
            UIButton.onClick.AddListener(OnButtonClick);
            if (PulseImage != null)
                PulseImage.gameObject.SetActive(false);
        }

        protected virtual void OnDisable() {
            UIButton.onClick.RemoveListener(OnButtonClick);
        }

        public void SetActive(bool value) {
            if (value) {
                SetTreasureInfo(Active);
            }
            else {
                SetTreasureInfo(InActive);
                // Going inactive also clears the progress fill; activation leaves the fill for
                // SetTime to drive.
                TimeImage.fillAmount = 0;
            }

            IsActive = value;
        }

        public void SetTime(float value) {
            TimeImage.fillAmount = value;
        }

        public void DoPulse(float delay) {
            if (Pulsed)
                return;

            if (PulseImage != null) {
                PulseImage.gameObject.SetActive(true);
                // The image scales to 2 over one second after delay, ignoring Time.timeScale; the
                // sound and a one-second fade start only when the delayed tween begins.
                PulseImage.transform.DOScale(2, 1)
                    .SetUpdate(true)
                    .SetDelay(delay)
                    .OnStart(() => {
                        AudioManager.Instance.PlayOneShot(PulseSound, 1, SoundType.UI, 1);
                        PulseImage.DOFade(0, 1).SetUpdate(true);
                    });
            }

            // Pulsed is set even when PulseImage is absent, so later calls are skipped either way.
            Pulsed = true;
        }

        protected void SetTreasureInfo(TreasureInfo info) {
            if (BackGroundImage != null)
                BackGroundImage.sprite = info.BackGroundSprite;

            if (TreasureImage != null)
                TreasureImage.sprite = info.TreasureSprite;
        }

        protected virtual void OnButtonClick() {
            if (IsActive && OnClick != null)
                OnClick();
        }

        [Serializable]
        public class TreasureInfo {
            public Sprite BackGroundSprite;
            public Sprite TreasureSprite;
        }
    }
}
