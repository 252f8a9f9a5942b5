// Stand-in for DOTween Pro (DG.Tweening.DOTweenAnimation): an inspector-set tween on its own GameObject.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    public enum DOTweenAnimationType
    {
        None,
        Move,
        LocalMove,
        Rotate,
        LocalRotate,
        Scale,
        Color,
        Fade
    }
}

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public DOTweenAnimationType animationType;
        public Component target;
        public float delay;
        public float duration = 1f;
        public Ease easeType = Ease.OutQuad;
        public LoopType loopType;
        public int loops = 1;
        public bool isRelative;
        public bool isFrom;
        public bool isIndependentUpdate;
        public bool autoKill = true;
        public bool autoPlay = true;
        public bool optionalBool0;
        public RotateMode optionalRotationMode;
        public float endValueFloat;
        public Vector3 endValueV3;
        public Color endValueColor = new Color(1f, 1f, 1f, 1f);
        public UnityEvent onComplete = new UnityEvent();
        [NonSerialized] public Tween tween;

        [NonSerialized] bool created;

        void Awake()
        {
            CreateTween();
        }

        void OnDestroy()
        {
            if (tween != null) tween.Kill();
            tween = null;
        }

        void CreateTween()
        {
            if (created) return;
            created = true;
            Tweener t = Build();
            if (t == null) return;
            t.SetDelay(delay).SetLoops(loops, loopType).SetUpdate(isIndependentUpdate).SetEase(easeType);
            t.autoKill = autoKill;
            t.relative = isRelative;
            t.from = isFrom;
            t.onComplete = () =>
            {
                if (onComplete != null) onComplete.Invoke();
            };
            tween = t;
            if (isFrom) t.Goto(0f);
            if (!autoPlay) t.playing = false;
        }

        Tweener Build()
        {
            Transform tr = target != null ? target.transform : transform;
            switch (animationType)
            {
                case DOTweenAnimationType.Move:
                    RectTransform rt = tr as RectTransform;
                    return rt != null ? rt.DOAnchorPos3D(endValueV3, duration, optionalBool0) : tr.DOMove(endValueV3, duration, optionalBool0);
                case DOTweenAnimationType.LocalMove:
                    return tr.DOLocalMove(endValueV3, duration, optionalBool0);
                case DOTweenAnimationType.Rotate:
                    return tr.DORotate(endValueV3, duration, optionalRotationMode);
                case DOTweenAnimationType.LocalRotate:
                    return tr.DOLocalRotate(endValueV3, duration, optionalRotationMode);
                case DOTweenAnimationType.Scale:
                    return tr.DOScale(endValueV3, duration);
                case DOTweenAnimationType.Color:
                case DOTweenAnimationType.Fade:
                    bool fade = animationType == DOTweenAnimationType.Fade;
                    Graphic g = target as Graphic ?? tr.GetComponent<Graphic>();
                    if (g != null) return fade ? g.DOFade(endValueFloat, duration) : g.DOColor(endValueColor, duration);
                    SpriteRenderer sr = target as SpriteRenderer ?? tr.GetComponent<SpriteRenderer>();
                    // Only a fade is built for a SpriteRenderer or CanvasGroup here, so a Color
                    // animation on a SpriteRenderer gives no tween, where DOTween Pro tweens the
                    // sprite's colour too.
                    if (sr != null && fade) return sr.DOFade(endValueFloat, duration);
                    CanvasGroup cg = target as CanvasGroup ?? tr.GetComponent<CanvasGroup>();
                    if (cg != null && fade) return cg.DOFade(endValueFloat, duration);
                    return null;
                default:
                    return null;
            }
        }

        Tween Live()
        {
            CreateTween();
            return tween != null && tween.active ? tween : null;
        }

        public void DOPlay()
        {
            Tween t = Live();
            if (t != null) t.Play();
        }

        public void DOPlayForward()
        {
            Tween t = Live();
            if (t != null) t.PlayForward();
        }

        public void DOPlayBackwards()
        {
            Tween t = Live();
            if (t != null) t.PlayBackwards();
        }

        public void DOPause()
        {
            Tween t = Live();
            if (t != null) t.playing = false;
        }

        public void DORewind()
        {
            Tween t = Live();
            if (t != null) t.Rewind();
        }

        public void DOComplete()
        {
            Tween t = Live();
            if (t != null) t.Complete();
        }
    }
}
