// Stand-in for DOTween (DG.Tweening): DOTween, DOVirtual and the tween setting extensions.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>
        /// Does nothing and returns nothing here, where DOTween's Init takes optional recycling,
        /// safe-mode and log settings and returns an IDOTweenInit.
        /// </summary>
        public static void Init()
        {
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return ShortcutExtensions.MakeF(null, () => getter(), v => setter(v), endValue, duration);
        }

        public static int KillAll(bool complete = false)
        {
            Tween[] all = TweenManager.All();
            foreach (Tween t in all) t.Kill(complete);
            return all.Length;
        }

        // Kills the tweens whose target or id is targetOrId.
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in TweenManager.All())
            {
                if (targetOrId == null || !(Equals(t.target, targetOrId) || Equals(t.id, targetOrId))) continue;
                t.Kill(complete);
                n++;
            }
            return n;
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Tweener t = new Tweener(null, delay);
            t.ease = Ease.Linear;
            t.unscaled = ignoreTimeScale;
            t.onStepEnd = callback;
            return t;
        }

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            Tweener t = new Tweener(null, duration);
            t.apply = p =>
            {
                if (onVirtualUpdate != null) onVirtualUpdate(from + (to - from) * p);
            };
            return t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            t.easeCurve = null;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.easeCurve = animCurve;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.started) t.delay = Math.Max(0f, delay);
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t.started) return t;
            t.loops = loops < 0 ? -1 : Math.Max(1, loops);
            t.loopType = loopType;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        // For DOPath tweens: the target faces the point lookAhead (0-1 of the path) ahead of it.
        public static Tweener SetLookAt(this Tweener t, float lookAhead)
        {
            // Takes any Tweener and no forward or up vectors, where DOTween's version works on
            // path tweens only and also takes optional forwardDirection and up.
            t.lookAhead = Math.Max(0.0001f, lookAhead);
            return t;
        }
    }
}
