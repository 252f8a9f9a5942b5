/*
 * Spins the object endlessly around Z while it is enabled. Each loop adds a full turn, -360
 * degrees for clockwise or 360 otherwise, over Speed seconds at a constant rate, and the tween
 * ignores Time.timeScale.
 */
using UnityEngine;
using DG.Tweening;

namespace WelbeVel.MoreGames
{
    public class TweenRotate : MonoBehaviour
    {
        public float Speed;
        public TweenRotationDirection direction;

        void OnEnable()
        {
            transform.DORotate(new Vector3(0, 0, direction == TweenRotationDirection.Clockwise ? -360 : 360), Speed, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Incremental).SetEase(Ease.Linear).SetUpdate(true);
        }
    }
}
