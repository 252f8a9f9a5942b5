// Stand-in for DOTween (DG.Tweening): the DO... shortcuts on engine objects that the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static float Snap(float v, bool snap) { return snap ? (float)Math.Round(v) : v; }
        static Vector3 Snap(Vector3 v, bool snap) { return snap ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v; }

        // A tween from the value read at start-up to end; relative/from are set by DOTweenAnimation.
        static Tweener Make<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            Tweener t = new Tweener(target, duration);
            T start = default(T);
            t.startup = () =>
            {
                start = get();
                if (t.relative) end = add(start, end);
                if (t.from)
                {
                    T s = start;
                    start = end;
                    end = s;
                }
            };
            t.apply = p => set(lerp(start, end, p));
            return t;
        }

        static Tweener MakeV(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, bool snap)
        {
            return Make(target, get, v => set(Snap(v, snap)), end, duration, Vector3.LerpUnclamped, (a, b) => a + b);
        }

        internal static Tweener MakeF(object target, Func<float> get, Action<float> set, float end, float duration)
        {
            return Make(target, get, set, end, duration, Mathf.LerpUnclamped, (a, b) => a + b);
        }

        static Tweener MakeC(object target, Func<Color> get, Action<Color> set, Color end, float duration)
        {
            return Make(target, get, set, end, duration, Color.LerpUnclamped, (a, b) => a + b);
        }

        static Color WithAlpha(Color c, float a)
        {
            c.a = a;
            return c;
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return MakeV(target, () => target.position, v => target.position = v, endValue, duration, snapping);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return MakeF(target, () => target.position.x, x =>
            {
                Vector3 v = target.position;
                v.x = Snap(x, snapping);
                target.position = v;
            }, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return MakeV(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return MakeF(target, () => target.localPosition.y, y =>
            {
                Vector3 v = target.localPosition;
                v.y = Snap(y, snapping);
                target.localPosition = v;
            }, endValue, duration);
        }

        public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return MakeV(target, () => target.anchoredPosition3D, v => target.anchoredPosition3D = v, endValue, duration, snapping);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return MakeV(target, () => target.localScale, v => target.localScale = v, endValue, duration, false);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, false, endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, true, endValue, duration, mode);
        }

        static float Wrap180(float a)
        {
            a %= 360f;
            if (a > 180f) a -= 360f;
            if (a < -180f) a += 360f;
            return a;
        }

        // Euler angles go from start to end; Fast takes the shortest way on each axis, FastBeyond360 the literal difference.
        static Tweener Rotate(Transform target, bool local, Vector3 end, float duration, RotateMode mode)
        {
            Tweener t = new Tweener(target, duration);
            Vector3 start = default(Vector3), change = default(Vector3);
            t.startup = () =>
            {
                start = local ? target.localEulerAngles : target.eulerAngles;
                Vector3 to = t.relative ? start + end : end;
                if (t.from)
                {
                    Vector3 s = start;
                    start = to;
                    to = s;
                }
                change = to - start;
                if (mode == RotateMode.Fast) change = new Vector3(Wrap180(change.x), Wrap180(change.y), Wrap180(change.z));
            };
            t.apply = p =>
            {
                Vector3 v = start + change * p;
                if (local) target.localEulerAngles = v;
                else target.eulerAngles = v;
            };
            return t;
        }

        // A tween over offsets from the start value, equally spaced in time and joined by straight lines.
        static Tweener Offsets(Transform target, Func<Vector3> get, Action<Vector3> set, List<Vector3> offsets, float duration, bool snap)
        {
            Tweener t = new Tweener(target, duration);
            t.ease = Ease.Linear;
            Vector3 start = default(Vector3);
            t.startup = () => start = get();
            t.apply = p =>
            {
                float k = Mathf.Clamp01(p) * (offsets.Count - 1);
                int i = Math.Min((int)k, offsets.Count - 2);
                set(Snap(start + Vector3.LerpUnclamped(offsets[i], offsets[i + 1], k - i), snap));
            };
            return t;
        }

        static Vector3 RandomDirection()
        {
            for (int i = 0; i < 8; i++)
            {
                Vector3 v = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
                float m = v.magnitude;
                if (m > 0.01f) return v / m;
            }
            return new Vector3(1f, 0f, 0f);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            // Randomness here only sets how much a random direction is mixed into the reversed
            // previous direction, as randomness / 180. For example, 90 gives an even blend. In
            // DOTween it is an angle in degrees within which each new shake direction is picked.
            float r = Mathf.Clamp01(randomness / 180f);
            List<Vector3> offsets = new List<Vector3> { new Vector3(0f, 0f, 0f) };
            Vector3 dir = RandomDirection();
            for (int i = 0; i < n - 1; i++)
            {
                if (i > 0)
                {
                    Vector3 rnd = RandomDirection();
                    dir = -dir * (1f - r) + rnd * r;
                    float m = dir.magnitude;
                    dir = m > 0.0001f ? dir / m : RandomDirection();
                }
                float mag = strength * (fadeOut ? (float)(n - i) / n : 1f);
                offsets.Add(dir * mag);
            }
            offsets.Add(new Vector3(0f, 0f, 0f));
            return Offsets(target, () => target.localPosition, v => target.localPosition = v, offsets, duration, snapping);
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            List<Vector3> offsets = new List<Vector3> { new Vector3(0f, 0f, 0f) };
            for (int i = 0; i < n; i++)
            {
                float k = (float)(n - i) / n * ((i & 1) == 0 ? 1f : -Mathf.Clamp01(elasticity));
                offsets.Add(punch * k);
            }
            offsets.Add(new Vector3(0f, 0f, 0f));
            return Offsets(target, () => target.localScale, v => target.localScale = v, offsets, duration, false);
        }

        // Moves along the waypoints (from the current position) at constant speed; CatmullRom curves through them.
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            Tweener t = new Tweener(target, duration);
            List<Vector3> pts = new List<Vector3>();
            List<float> dist = new List<float>();
            t.startup = () =>
            {
                List<Vector3> wps = new List<Vector3> { target.position };
                foreach (Vector3 w in path)
                {
                    Vector3 last = wps[wps.Count - 1];
                    if (w.x != last.x || w.y != last.y || w.z != last.z) wps.Add(w);
                }
                int res = pathType == PathType.CatmullRom ? Math.Max(1, resolution) : 1;
                pts.Add(wps[0]);
                dist.Add(0f);
                for (int i = 0; i < wps.Count - 1; i++)
                {
                    Vector3 p0 = wps[Math.Max(0, i - 1)], p1 = wps[i], p2 = wps[i + 1], p3 = wps[Math.Min(wps.Count - 1, i + 2)];
                    for (int k = 1; k <= res; k++)
                    {
                        Vector3 q = res == 1 ? p2 : CatmullRom(p0, p1, p2, p3, (float)k / res);
                        dist.Add(dist[dist.Count - 1] + (q - pts[pts.Count - 1]).magnitude);
                        pts.Add(q);
                    }
                }
            };
            t.apply = p =>
            {
                p = Mathf.Clamp01(p);
                Vector3 pos = Sample(pts, dist, p);
                target.position = pos;
                if (t.lookAhead <= 0f || pts.Count < 2) return;
                Vector3 a = p + t.lookAhead <= 1f ? pos : Sample(pts, dist, Math.Max(0f, p - t.lookAhead));
                Vector3 b = p + t.lookAhead <= 1f ? Sample(pts, dist, p + t.lookAhead) : pos;
                Vector3 dir = b - a;
                // Only TopDown2D changes the look direction here. Sidescroller2D gets the same
                // full 3D orientation as Full3D, whereas DOTween orients Sidescroller2D paths on
                // the X and Y axes only.
                if (pathMode == PathMode.TopDown2D) dir.y = 0f;
                if (dir.sqrMagnitude > 1e-10f) target.rotation = Quaternion.LookRotation(dir);
            };
            return t;
        }

        static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            return new Vector3(Cr(p0.x, p1.x, p2.x, p3.x, t), Cr(p0.y, p1.y, p2.y, p3.y, t), Cr(p0.z, p1.z, p2.z, p3.z, t));
        }

        static float Cr(float a, float b, float c, float d, float t)
        {
            return 0.5f * (2f * b + (c - a) * t + (2f * a - 5f * b + 4f * c - d) * t * t + (3f * b - a - 3f * c + d) * t * t * t);
        }

        static Vector3 Sample(List<Vector3> pts, List<float> dist, float p)
        {
            if (pts.Count == 1) return pts[0];
            float d = p * dist[dist.Count - 1];
            int i = 1;
            while (i < dist.Count - 1 && dist[i] < d) i++;
            float seg = dist[i] - dist[i - 1];
            return Vector3.LerpUnclamped(pts[i - 1], pts[i], seg > 0f ? (d - dist[i - 1]) / seg : 1f);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return MakeC(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return MakeF(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return MakeF(target, () => target.fillAmount, v => target.fillAmount = v, Mathf.Clamp01(endValue), duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return MakeF(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return MakeF(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration);
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return MakeF(target, () => target.volume, v => target.volume = v, Mathf.Clamp01(endValue), duration);
        }

        public static int DOKill(this Material target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            return MakeF(target, () => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration);
        }

        public static Tweener DOColor(this Material target, Color endValue, string property, float duration)
        {
            return MakeC(target, () => target.GetColor(property), c => target.SetColor(property, c), endValue, duration);
        }

        public static Tweener DOFade(this Material target, float endValue, string property, float duration)
        {
            return MakeF(target, () => target.GetColor(property).a, a => target.SetColor(property, WithAlpha(target.GetColor(property), a)), endValue, duration);
        }
    }
}
