/*
 * Animates one gem icon. It stores its starting scale and position on Awake so ResetGem can
 * restore them. DoJumpFx flies the image in an arc to a target transform and then hides it.
 * SetActive shows or hides the image, popping it in from zero scale when shown. Each kind of tween
 * is kept in a field and killed before a replacement starts.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.Hub
{
    public class GemItemUI : MonoBehaviour
    {
        [Header("Gem settings")]
        public Image GemImage;
        public int Value;

        [Header("Audio")]
        public AudioClip BlinkSound;

        protected Tween _scaleTween;
        protected Tween _jumpTween;

        protected Vector3 _defaultScale;
        protected Vector3 _defaultPosition;
        protected virtual void Awake()
        {
            _defaultScale = transform.localScale;
            // World position, matching how ResetGem restores it.
            _defaultPosition = transform.position;
        }

        public virtual void ResetGem()
        {
            SetActive(true);
            transform.localScale = _defaultScale;

            transform.position = _defaultPosition;

            if (_scaleTween != null)
                _scaleTween.Kill();

            if(_jumpTween != null)
                _jumpTween.Kill();
        }

        public bool IsPlaying()
        {
            // True only while a jump tween exists and is playing.
            return _jumpTween != null && _jumpTween.IsPlaying();
        }
        public virtual Tween DoJumpFx(Transform endPos, float duration = 1f)
        {
            Vector3 startPos = GemImage.transform.position;
            if (_jumpTween != null)
                _jumpTween.Kill();

            // The blink sound plays at the start of each jump.
            Singleton<WelbeVel.Audio.AudioManager>.Instance.PlayOneShot(BlinkSound, 1, WelbeVel.Audio.SoundType.UI);

            // Drives t from 0 to 1 over the duration. x and z move linearly, and y is passed
            // control points startY, startY+130, endY, endY to Math3D.CubicInterpolate. endPos is
            // read on every step, so the arc follows a moving target.
            _jumpTween = DOVirtual.Float(0, 1, duration, (t) =>
            {
                Vector3 pos = startPos;
                pos.x = Mathf.Lerp(startPos.x, endPos.position.x, t);
                pos.y = Math3D.CubicInterpolate(startPos.y, startPos.y + 130, endPos.position.y, endPos.position.y, t);
                pos.z = Mathf.Lerp(startPos.z, endPos.position.z, t);
                GemImage.transform.position = pos;
            });

            // Runs on unscaled time, so the jump plays while the game is paused. On completion the
            // gem hides.
            _jumpTween.SetUpdate(true);
            _jumpTween.OnComplete(() =>
            {
                SetActive(false);
            });

            return _jumpTween;
        }

        public virtual void SetActive(bool value, float delay = 0)
        {
            // Without an image, nothing happens, not even killing a running scale tween.
            if(GemImage == null)
            {
                return;
            }

            if (_scaleTween != null)
                _scaleTween.Kill();

            GemImage.enabled = value;
            if (value)
            {
                // Shown gems grow from zero to the stored default scale over one second with a
                // bounce. The delay lets callers stagger several gems.
                GemImage.transform.localScale = Vector3.zero;
                _scaleTween = GemImage.transform.DOScale(_defaultScale, 1);
                _scaleTween.SetEase(Ease.OutBounce);
                _scaleTween.SetUpdate(true);
                _scaleTween.SetDelay(delay);
            }
        }
    }
}
