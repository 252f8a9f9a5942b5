// Stand-in for DOTween (DG.Tweening): the DO... shortcuts on engine objects that the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static float LerpF(float a, float b, float p) { return a + (b - a) * p; }
        internal static float AddF(float a, float b) { return a + b; }
        internal static Vector3 LerpV(Vector3 a, Vector3 b, float p) { return new Vector3(LerpF(a.x, b.x, p), LerpF(a.y, b.y, p), LerpF(a.z, b.z, p)); }
        internal static Vector3 AddV(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        internal static Color LerpC(Color a, Color b, float p) { return new Color(LerpF(a.r, b.r, p), LerpF(a.g, b.g, p), LerpF(a.b, b.b, p), LerpF(a.a, b.a, p)); }
        internal static Color AddC(Color a, Color b) { return new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a); }
        static float Snap(float v, bool snap) { return snap ? (float)Math.Round(v) : v; }
        static Vector3 Snap(Vector3 v, bool snap) { return snap ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v; }
        static float Clamp01(float v) { return v < 0f ? 0f : v > 1f ? 1f : v; }

        // A tween from the value read at start-up to end; relative/from are set by DOTweenAnimation.
        internal static Tweener Make<T>(object target, Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add)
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
            return Make(target, get, v => set(Snap(v, snap)), end, duration, LerpV, AddV);
        }

        static Tweener MakeF(object target, Func<float> get, Action<float> set, float end, float duration)
        {
            return Make(target, get, set, end, duration, LerpF, AddF);
        }

        static Tweener MakeC(object target, Func<Color> get, Action<Color> set, Color end, float duration)
        {
            return Make(target, get, set, end, duration, LerpC, AddC);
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
                Vector3 to = t.relative ? AddV(start, end) : end;
                if (t.from)
                {
                    Vector3 s = start;
                    start = to;
                    to = s;
                }
                change = new Vector3(to.x - start.x, to.y - start.y, to.z - start.z);
                if (mode == RotateMode.Fast) change = new Vector3(Wrap180(change.x), Wrap180(change.y), Wrap180(change.z));
            };
            t.apply = p =>
            {
                Vector3 v = new Vector3(start.x + change.x * p, start.y + change.y * p, start.z + change.z * p);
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
                float k = Clamp01(p) * (offsets.Count - 1);
                int i = Math.Min((int)k, offsets.Count - 2);
                set(Snap(AddV(start, LerpV(offsets[i], offsets[i + 1], k - i)), snap));
            };
            return t;
        }

        static Vector3 RandomDirection()
        {
            for (int i = 0; i < 8; i++)
            {
                Vector3 v = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));
                float m = (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
                if (m > 0.01f) return new Vector3(v.x / m, v.y / m, v.z / m);
            }
            return new Vector3(1f, 0f, 0f);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            float r = Clamp01(randomness / 180f);
            List<Vector3> offsets = new List<Vector3> { new Vector3(0f, 0f, 0f) };
            Vector3 dir = RandomDirection();
            for (int i = 0; i < n - 1; i++)
            {
                if (i > 0)
                {
                    Vector3 rnd = RandomDirection();
                    dir = new Vector3(-dir.x * (1f - r) + rnd.x * r, -dir.y * (1f - r) + rnd.y * r, -dir.z * (1f - r) + rnd.z * r);
                    float m = (float)Math.Sqrt(dir.x * dir.x + dir.y * dir.y + dir.z * dir.z);
                    dir = m > 0.0001f ? new Vector3(dir.x / m, dir.y / m, dir.z / m) : RandomDirection();
                }
                float mag = strength * (fadeOut ? (float)(n - i) / n : 1f);
                offsets.Add(new Vector3(dir.x * mag, dir.y * mag, dir.z * mag));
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
                float k = (float)(n - i) / n * ((i & 1) == 0 ? 1f : -Clamp01(elasticity));
                offsets.Add(new Vector3(punch.x * k, punch.y * k, punch.z * k));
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
                        Vector3 d = new Vector3(q.x - pts[pts.Count - 1].x, q.y - pts[pts.Count - 1].y, q.z - pts[pts.Count - 1].z);
                        dist.Add(dist[dist.Count - 1] + (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z));
                        pts.Add(q);
                    }
                }
            };
            t.apply = p =>
            {
                p = Clamp01(p);
                Vector3 pos = Sample(pts, dist, p);
                target.position = pos;
                if (t.lookAhead <= 0f || pts.Count < 2) return;
                Vector3 a = p + t.lookAhead <= 1f ? pos : Sample(pts, dist, Math.Max(0f, p - t.lookAhead));
                Vector3 b = p + t.lookAhead <= 1f ? Sample(pts, dist, p + t.lookAhead) : pos;
                Vector3 dir = new Vector3(b.x - a.x, b.y - a.y, b.z - a.z);
                if (pathMode == PathMode.TopDown2D) dir.y = 0f;
                if (dir.x * dir.x + dir.y * dir.y + dir.z * dir.z > 1e-10f) target.rotation = Quaternion.LookRotation(dir);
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
            return LerpV(pts[i - 1], pts[i], seg > 0f ? (d - dist[i - 1]) / seg : 1f);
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
            return MakeF(target, () => target.fillAmount, v => target.fillAmount = v, Clamp01(endValue), duration);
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
            return MakeF(target, () => target.volume, v => target.volume = v, Clamp01(endValue), duration);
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
