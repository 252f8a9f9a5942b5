using DG.Tweening;
using UnityEngine;

namespace WelbeVel.Currency
{
    /// <summary>
    /// One flying currency effect: Play shows it at start (once any delay set on the returned
    /// tween has passed), flies it to end along a curve bent by CurveOffset (mirrored when
    /// invertOffsets) on unscaled time, and hides it on arrival.
    /// </summary>
    public class CurrencyAnim : MonoBehaviour
    {
        public float Duration = 0.8f;
        public Vector3 CurveOffset = new Vector3(120f, 60f, 0f);
        public Ease Ease = Ease.InOutQuad;

        protected Tween _tween;
        protected bool _playing;

        public bool IsPlaying()
        {
            return _playing;
        }

        public Tween Play(Vector3 start, Vector3 end, bool invertOffsets)
        {
            if (_tween != null)
            {
                _tween.Kill();
            }
            Vector3 control = (start + end) * 0.5f + (invertOffsets ? -CurveOffset : CurveOffset);
            transform.position = start;
            _playing = true;
            _tween = DOVirtual.Float(0f, 1f, Duration, t =>
            {
                float u = 1f - t;
                transform.position = u * u * start + 2f * u * t * control + t * t * end;
            }).SetEase(Ease).SetUpdate(true)
            .OnStart(() => gameObject.SetActive(true))
            .OnComplete(() =>
            {
                _playing = false;
                gameObject.SetActive(false);
            });
            return _tween;
        }
    }
}
