// Stand-in for the Unity engine (UnityEngine.AudioSource, AudioClip, AudioListener, UnityEngine.Audio.AudioMixer, AudioMixerGroup): silent; what is set is held and a clip "plays" for its length, written for this project's callers.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] float m_Length;

        public AudioClip() { }

        public float length => m_Length;
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] AudioMixerGroup m_OutputAudioMixerGroup;

        bool _playing, _paused;
        float _start, _pausedAt;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public AudioMixerGroup outputAudioMixerGroup { get { return m_OutputAudioMixerGroup; } set { m_OutputAudioMixerGroup = value; } }

        // audio runs on real time, so the unscaled clock
        float Played => (_paused ? _pausedAt : Time.unscaledTime) - _start;

        public bool isPlaying
        {
            get
            {
                if (!_playing || _paused || m_Clip == null) return false;
                if (m_Loop) return true;
                float len = m_Clip.length / Math.Max(Math.Abs(m_Pitch), 0.0001f);
                if (Played < len) return true;
                _playing = false;
                return false;
            }
        }

        public float time
        {
            get
            {
                if (!_playing || m_Clip == null || m_Clip.length <= 0f) return 0f;
                float t = Played * Math.Abs(m_Pitch);
                return m_Loop ? t % m_Clip.length : Math.Min(t, m_Clip.length);
            }
            set
            {
                _start = (_paused ? _pausedAt : Time.unscaledTime) - value / Math.Max(Math.Abs(m_Pitch), 0.0001f);
            }
        }

        public void Play()
        {
            _playing = m_Clip != null;
            _paused = false;
            _start = Time.unscaledTime;
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
        }

        public void Pause()
        {
            if (_playing && !_paused)
            {
                _paused = true;
                _pausedAt = Time.unscaledTime;
            }
        }

        public void UnPause()
        {
            if (_paused)
            {
                _start += Time.unscaledTime - _pausedAt;
                _paused = false;
            }
        }

        // a one-shot does not touch clip or isPlaying, as in Unity
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup() { }
    }

    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> _params = new Dictionary<string, float>();
        readonly List<AudioMixerGroup> _groups = new List<AudioMixerGroup>();

        public AudioMixer() { }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool SetFloat(string name, float value)
        {
            // Any name is stored and true is returned, unlike Unity, which returns false for a
            // parameter the mixer does not expose.
            _params[name] = value;
            return true;
        }

        // an exposed parameter never set reads 0 (dB: full volume)
        public bool GetFloat(string name, out float value)
        {
            // Returns true even for a name never set, unlike Unity, which returns false for a
            // parameter the mixer does not expose.
            _params.TryGetValue(name, out value);
            return true;
        }

        // no mixer layout is loaded: a group is made the first time a path asks for it ("Master" stands for the root)
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            string key = string.IsNullOrEmpty(subPath) ? "Master" : subPath;
            var found = _groups.FindAll(g => g.name.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0);
            // Unity returns an empty array when no group matches.
            if (found.Count == 0)
            {
                var g = new AudioMixerGroup();
                g.name = key;
                _groups.Add(g);
                found.Add(g);
            }
            return found.ToArray();
        }
    }
}
