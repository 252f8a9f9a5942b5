// Stand-in for the Unity engine (UnityEngine.ParticleSystem): no particles are drawn; the play/stop/alive timeline is kept, written for this project's callers.
using System;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public class ParticleSystem : Component
    {
        // the main module's values, as a prefab sets them
        [SerializeField] float duration = 5f;
        [SerializeField] bool loop = true;
        [SerializeField] float startLifetime = 5f;
        [SerializeField] bool playOnAwake = true;
        [SerializeField] float simulationSpeed = 1f;
        [SerializeField] bool useUnscaledTime;
        [SerializeField] bool emissionEnabled = true;

        bool _started, _playing, _paused;
        float _elapsed, _clock, _aliveUntil;

        public struct MainModule
        {
            readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public float duration { get { return _ps.duration; } set { _ps.duration = value; } }
            public bool loop { get { return _ps.loop; } set { _ps.loop = value; } }
            public float startLifetimeMultiplier { get { return _ps.startLifetime; } set { _ps.startLifetime = value; } }
            public bool playOnAwake { get { return _ps.playOnAwake; } set { _ps.playOnAwake = value; } }
            public float simulationSpeed { get { return _ps.simulationSpeed; } set { _ps.simulationSpeed = value; } }
            public bool useUnscaledTime { get { return _ps.useUnscaledTime; } set { _ps.useUnscaledTime = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem _ps;
            internal EmissionModule(ParticleSystem ps) { _ps = ps; }
            public bool enabled { get { return _ps.emissionEnabled; } set { _ps.emissionEnabled = value; } }
        }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        float Now => useUnscaledTime ? Time.unscaledTime : Time.time;

        // brings the timeline up to the current time; a system set to play on awake starts when first looked at
        void Advance()
        {
            float now = Now;
            if (!_started)
            {
                _started = true;
                _clock = now;
                if (playOnAwake) Begin();
            }
            if (!_paused) _elapsed += Math.Max(0f, now - _clock) * simulationSpeed;
            _clock = now;
            if (_playing && !loop && _elapsed >= duration)
            {
                _playing = false;
                _aliveUntil = Math.Max(_aliveUntil, duration + startLifetime);
            }
        }

        void Begin()
        {
            if (!_playing)
            {
                _elapsed = 0f;
                _aliveUntil = 0f;
            }
            _playing = true;
            _paused = false;
        }

        ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        public bool isPlaying
        {
            get
            {
                Advance();
                return !_paused && (_playing || _elapsed < _aliveUntil);
            }
        }

        public bool isPaused
        {
            get
            {
                Advance();
                return _paused;
            }
        }

        public bool isStopped => !isPlaying && !isPaused;
        public bool isEmitting => isPlaying && _playing && emissionEnabled;

        public float time
        {
            get
            {
                Advance();
                return loop && duration > 0f ? _elapsed % duration : Math.Min(_elapsed, duration);
            }
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.Advance();
                ps.Begin();
            }
        }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.Advance();
                // No particles are tracked: the last one is taken to die startLifetime seconds
                // after emission ends, although in Unity the start lifetime can be a curve or a
                // random range, and particles are made only at the emission rate.
                if (ps._playing) ps._aliveUntil = Math.Max(ps._aliveUntil, ps._elapsed + ps.startLifetime);
                ps._playing = false;
                ps._paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps._aliveUntil = 0f;
            }
        }

        public void Pause() { Pause(true); }
        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.Advance();
                ps._paused = true;
            }
        }

        public void Clear() { Clear(true); }
        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.Advance();
                ps._aliveUntil = 0f;
            }
        }

        public void Emit(int count)
        {
            Advance();
            if (count > 0) _aliveUntil = Math.Max(_aliveUntil, _elapsed + startLifetime);
        }

        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.Advance();
                if (ps._playing || ps._elapsed < ps._aliveUntil) return true;
            }
            return false;
        }

        // like Unity: moves the system forward by t seconds and leaves it paused
        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.Advance();
                if (restart)
                {
                    ps._elapsed = 0f;
                    ps._aliveUntil = 0f;
                }
                ps._playing = true;
                ps._paused = true;
                ps._elapsed += Math.Max(0f, t);
                if (!ps.loop && ps._elapsed >= ps.duration)
                {
                    ps._playing = false;
                    ps._aliveUntil = Math.Max(ps._aliveUntil, ps.duration + ps.startLifetime);
                }
            }
        }
    }
}
