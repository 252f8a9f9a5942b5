// Stand-in for DOTween (DG.Tweening): tweens, their settings and the update loop, driven by UnityEngine.Engine.OnUpdate.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360
    }

    public enum PathType
    {
        Linear,
        CatmullRom
    }

    public enum PathMode
    {
        Ignore,
        Full3D,
        TopDown2D,
        Sidescroller2D
    }

    public abstract class Tween
    {
        internal float duration, delay, elapsed, elapsedDelay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal bool unscaled, playing = true, complete, active = true, started, autoKill = true, backwards;
        internal object target, id;
        internal TweenCallback onStart, onStepEnd, onComplete;
        internal Action startup;
        internal Action<float> apply;

        internal Tween(object target, float duration)
        {
            this.target = target;
            this.duration = Math.Max(0f, duration);
            TweenManager.Add(this);
        }

        float Total { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }

        internal bool TargetGone
        {
            get { UnityEngine.Object o = target as UnityEngine.Object; return target != null && o == null; }
        }

        // Sends the tween to a time (delay excluded), starting it first if needed.
        internal void Goto(float time)
        {
            if (!started)
            {
                started = true;
                if (startup != null && !TargetGone) startup();
                Call(onStart);
            }
            elapsed = time;
            int loop = 0;
            float t = 1f;
            if (duration > 0f)
            {
                loop = (int)Math.Floor(time / duration);
                t = (time - loop * duration) / duration;
                if (loops > 0 && loop >= loops)
                {
                    loop = loops - 1;
                    t = 1f;
                }
            }
            else if (loops > 0)
            {
                loop = loops - 1;
            }
            bool back = loopType == LoopType.Yoyo && (loop & 1) == 1;
            float p = EaseMath.Evaluate(ease, easeCurve, back ? 1f - t : t);
            if (loopType == LoopType.Incremental) p += loop;
            if (apply != null && !TargetGone) apply(p);
        }

        internal void Advance(float dt)
        {
            if (backwards)
            {
                float b = elapsed - dt;
                Goto(Math.Max(0f, b));
                if (b <= 0f) playing = false;
                return;
            }
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            float next = elapsed + dt;
            if (next >= Total)
            {
                Goto(Total);
                Finish();
            }
            else
            {
                Goto(next);
            }
        }

        void Finish()
        {
            complete = true;
            playing = false;
            Call(onStepEnd);
            Call(onComplete);
            if (autoKill) Kill();
        }

        internal static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            try
            {
                cb();
            }
            catch (Exception e)
            {
                Debug.LogError("DOTween callback error: " + e);
            }
        }

        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete) Complete();
            if (!active) return;
            active = false;
            playing = false;
            TweenManager.Remove(this);
        }

        public void Complete()
        {
            // A tween with infinite loops (loops below zero) ignores Complete. This matches
            // DOTween, where Complete has no effect on infinitely looping tweens.
            if (!active || complete || loops < 0) return;
            backwards = false;
            elapsedDelay = delay;
            Goto(Total);
            Finish();
        }

        public void Rewind(bool includeDelay = true)
        {
            if (!active) return;
            if (started) Goto(0f);
            elapsed = 0f;
            if (includeDelay) elapsedDelay = 0f;
            playing = false;
            complete = false;
            backwards = false;
        }

        public bool IsPlaying()
        {
            return active && playing;
        }

        public bool IsComplete()
        {
            return active && complete;
        }

        internal void Play()
        {
            if (active && !complete && !(backwards && elapsed <= 0f)) playing = true;
        }

        internal void PlayForward()
        {
            backwards = false;
            Play();
        }

        internal void PlayBackwards()
        {
            if (!active || !started || elapsed <= 0f) return;
            backwards = true;
            complete = false;
            playing = true;
        }
    }

    public class Tweener : Tween
    {
        internal float lookAhead = -1f;
        internal bool relative, from;

        internal Tweener(object target, float duration) : base(target, duration)
        {
        }
    }

    // The single list of live tweens, advanced once a frame after Update and coroutines.
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        internal static void Add(Tween t)
        {
            if (!hooked)
            {
                hooked = true;
                Engine.OnUpdate += Update;
                Engine.OnReset += Clear;
            }
            tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            tweens.Remove(t);
        }

        internal static Tween[] All()
        {
            return tweens.ToArray();
        }

        static void Clear()
        {
            foreach (Tween t in tweens)
            {
                t.active = false;
                t.playing = false;
            }
            tweens.Clear();
        }

        static void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || !t.playing) continue;
                if (t.TargetGone)
                {
                    t.Kill();
                    continue;
                }
                try
                {
                    t.Advance(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: a tween failed and was killed: " + e.Message);
                    t.Kill();
                }
            }
        }
    }
}
