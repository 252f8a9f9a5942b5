/*
 * Animates the object's scale to ScaleFactor or back to 1 over Speed seconds. Scale and ScaleBack
 * each kill a running tween first, so the two never compete.
 */
using UnityEngine;
using DG.Tweening;

namespace WelbeVel.MoreGames
{
    public class TweenScale : MonoBehaviour
    {
        Tween tween;

        public Ease Easing;
        public float Speed = 1;
        public float ScaleFactor = .8f;
        public void ScaleBack()
        {
            // A finished tween is simply replaced.
            if (tween != null && tween.IsPlaying())
            {
                tween.Kill();
            }
            tween = transform.DOScale(1, Speed).SetEase(Easing);
        }
        public void Scale()
        {
            if (tween != null && tween.IsPlaying())
            {
                tween.Kill();
            }
            tween = transform.DOScale(ScaleFactor, Speed).SetEase(Easing);
        }
    }

}
