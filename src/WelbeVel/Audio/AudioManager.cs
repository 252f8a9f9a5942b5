/*
 * Routes sound effects and looping music through an AudioMixer and keeps one 0..1 volume per
 * SoundType. Ini loads the mixer if unset, reads each saved volume and pushes it to the mixer in
 * decibels, builds two looping music sources and subscribes to scene loads, so a scene's first
 * configured clip is cross-faded in. PlayOneShot draws from a pool of at most Voices sources.
 * Volume changes reach the mixer at once but reach PlayerPrefs only when Save is called. Fades are
 * coroutines on unscaled time: one for the music pair and one per mixer parameter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

namespace WelbeVel.Audio
{
    /// <summary>
    /// Plays one-shots and music through the groups of MasterMixer named after each SoundType, and
    /// keeps each type's volume (0..1, set on the exposed mixer parameter "&lt;type&gt;Volume" in dB,
    /// saved in PlayerPrefs "Volume_&lt;type&gt;"). The music of a scene (SceneMusic) becomes
    /// CurrentMusic when the scene loads.
    /// </summary>
    public class AudioManager : Singleton<AudioManager>
    {
        /// <summary>
        /// Loaded from Resources "Audio/MasterMixer" when not set.
        /// </summary>
        public AudioMixer MasterMixer;
        public SceneAudio[] SceneMusic;
        /// <summary>
        /// How many one-shots may sound at once; beyond that the oldest is cut.
        /// </summary>
        public int Voices = 8;

        /// <summary>
        /// The full key is this prefix plus the enum member's name, for example "Volume_FX".
        /// </summary>
        private const string VolumeKey = "Volume_";

        /// <summary>
        /// Indexed by the SoundType value cast to int and sized from the enum's member count, so
        /// the members must be numbered 0..n-1 with no gaps.
        /// </summary>
        protected float[] _volumes;
        protected readonly List<AudioSource> _voices = new List<AudioSource>();
        /// <summary>
        /// Used only when every pooled voice is busy and the pool is full; it only grows, and taken
        /// modulo the pool size it picks the voice to restart.
        /// </summary>
        protected int _nextVoice;
        /// <summary>
        /// The two music sources; _musicChannel (0 or 1) marks the one fading in or playing, and
        /// CrossFadeMusic flips it with 1 - channel.
        /// </summary>
        protected AudioSource[] _music;
        protected int _musicChannel;
        /// <summary>
        /// A new crossfade stops this one first, so two fades never drive the same sources; it is
        /// cleared when it finishes.
        /// </summary>
        protected Coroutine _musicFade;
        /// <summary>
        /// Holds at most one running fade per exposed parameter name; a new fade on the same name
        /// replaces the old one.
        /// </summary>
        protected readonly Dictionary<string, Coroutine> _mixerFades = new Dictionary<string, Coroutine>();

        /// <summary>
        /// The current scene's music: what a menu that played its own music returns to.
        /// </summary>
        public AudioClip CurrentMusic { get; protected set; }

        protected override void Ini()
        {
            // Must run first, since applying volumes and routing new sources both read the mixer.
            if (MasterMixer == null)
            {
                MasterMixer = Resources.Load<AudioMixer>("Audio/MasterMixer");
            }

            _volumes = new float[System.Enum.GetValues(typeof(SoundType)).Length];
            for (int i = 0; i < _volumes.Length; i++)
            {
                // A missing key gives 1 (full volume), and a stored value outside 0..1 is clamped.
                _volumes[i] = Mathf.Clamp01(PlayerPrefs.GetFloat(VolumeKey + (SoundType)i, 1f));
                ApplyVolume((SoundType)i);
            }

            // Two sources let the outgoing and incoming tracks overlap during a crossfade.
            _music = new AudioSource[2];
            for (int i = 0; i < _music.Length; i++)
            {
                _music[i] = NewSource(SoundType.Music);
                _music[i].loop = true;
            }

            SceneManager.sceneLoaded += OnSceneLoaded;
            // The active scene is handled right away, so its music starts without waiting for the
            // next scene load.
            OnSceneLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);
        }

        public override void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            base.OnDestroy();
        }

        public AudioMixerGroup GetAudioMixerGroup(SoundType soundType)
        {
            if (MasterMixer == null)
            {
                return null;
            }
            // Groups are matched by the SoundType name and the first match is taken; with no match
            // the source gets null and plays unrouted.
            AudioMixerGroup[] groups = MasterMixer.FindMatchingGroups(soundType.ToString());
            return groups != null && groups.Length > 0 ? groups[0] : null;
        }

        public float GetVolume(SoundType soundType)
        {
            return _volumes[(int)soundType];
        }

        /// <summary>
        /// Applied to the mixer at once, but lost on restart unless Save is called afterwards.
        /// </summary>
        public void SetVolume(SoundType soundType, float volume)
        {
            _volumes[(int)soundType] = Mathf.Clamp01(volume);
            ApplyVolume(soundType);
        }

        public void Save()
        {
            for (int i = 0; i < _volumes.Length; i++)
            {
                PlayerPrefs.SetFloat(VolumeKey + (SoundType)i, _volumes[i]);
            }
            PlayerPrefs.Save();
        }

        public void PlayOneShot(AudioClip clip, float volume = 1f, SoundType soundType = SoundType.FX, float pitch = 1f)
        {
            if (clip == null)
            {
                return;
            }

            // Order of choice: an idle voice is reused, else a new one is made while the pool is
            // below Voices (at least 1), else the next one in turn is cut. With Voices 8, all busy
            // and _nextVoice 9, 9 % 8 = 1 restarts voice 1.
            AudioSource source = _voices.Find(v => v != null && !v.isPlaying);
            if (source == null && _voices.Count < Mathf.Max(1, Voices))
            {
                source = NewSource(soundType);
                _voices.Add(source);
            }
            if (source == null)
            {
                source = _voices[_nextVoice % _voices.Count];
                _nextVoice++;
            }

            // Rerouted on every play, so a pooled voice can serve any sound type.
            source.outputAudioMixerGroup = GetAudioMixerGroup(soundType);
            source.clip = clip;
            source.volume = volume;
            source.pitch = pitch;
            source.Play();
        }

        /// <summary>
        /// Fades the mixer's exposed parameter mixerName to volume (0..1, as SetVolume) over
        /// duration seconds of real time.
        /// </summary>
        public void FadeVolume(string mixerName, float volume, float duration)
        {
            if (MasterMixer == null || string.IsNullOrEmpty(mixerName))
            {
                return;
            }
            Coroutine running;
            if (_mixerFades.TryGetValue(mixerName, out running) && running != null)
            {
                StopCoroutine(running);
            }
            _mixerFades[mixerName] = StartCoroutine(FadeMixer(mixerName, Mathf.Clamp01(volume), duration));
        }

        /// <summary>
        /// Fades the music playing now out and clip in (null: out only) over duration seconds of
        /// real time. The clip already playing is left as it is.
        /// </summary>
        public void CrossFadeMusic(AudioClip clip, float duration)
        {
            AudioSource from = _music[_musicChannel];
            // A request for the clip already playing is ignored, so a scene that uses the same
            // music keeps it going without a restart.
            if (clip != null && from.clip == clip && from.isPlaying)
            {
                return;
            }
            // The other channel becomes the incoming one; it is stopped and starts its clip from
            // the beginning at volume 0.
            _musicChannel = 1 - _musicChannel;
            AudioSource to = _music[_musicChannel];
            to.Stop();
            to.clip = clip;
            to.volume = 0f;
            if (clip != null)
            {
                to.Play();
            }
            if (_musicFade != null)
            {
                StopCoroutine(_musicFade);
            }
            // Target volume 0 when clip is null, so the fade only silences the old track.
            _musicFade = StartCoroutine(FadeMusic(from, to, clip != null ? 1f : 0f, duration));
        }

        protected AudioSource NewSource(SoundType soundType)
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.outputAudioMixerGroup = GetAudioMixerGroup(soundType);
            return source;
        }

        protected void ApplyVolume(SoundType soundType)
        {
            if (MasterMixer != null)
            {
                MasterMixer.SetFloat(soundType + "Volume", ToDecibel(_volumes[(int)soundType]));
            }
        }

        protected static float ToDecibel(float volume)
        {
            // Linear to decibels: 1 gives 0 dB, 0.5 about -6 dB, 0.1 gives -20 dB. Values at or
            // below 0.0001 go to -80 dB instead of Log10(0), which is negative infinity.
            return volume > 0.0001f ? 20f * Mathf.Log10(volume) : -80f;
        }

        protected void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (SceneMusic == null)
            {
                return;
            }
            // Only the first entry whose SceneName equals the scene's name counts, and only its
            // first clip; a scene with no entry keeps the current music.
            SceneAudio sceneAudio = System.Array.Find(SceneMusic, s => s != null && s.SceneName == scene.name);
            if (sceneAudio != null && sceneAudio.AudioSettings != null && sceneAudio.AudioSettings.Length > 0)
            {
                CurrentMusic = sceneAudio.AudioSettings[0].AudioClip;
                CrossFadeMusic(CurrentMusic, 1f);
            }
        }

        protected IEnumerator FadeMusic(AudioSource from, AudioSource to, float toVolume, float duration)
        {
            // Starts from the outgoing source's present volume, which may be partway through an
            // earlier fade.
            float fromVolume = from.volume;
            // Unscaled time keeps fades running while Time.timeScale is 0; with duration 0 or less
            // the loop is skipped and the end values are set at once.
            for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
            {
                from.volume = Mathf.Lerp(fromVolume, 0f, t / duration);
                to.volume = Mathf.Lerp(0f, toVolume, t / duration);
                yield return null;
            }
            from.volume = 0f;
            from.Stop();
            to.volume = toVolume;
            _musicFade = null;
        }

        protected IEnumerator FadeMixer(string mixerName, float volume, float duration)
        {
            float db;
            MasterMixer.GetFloat(mixerName, out db);
            // The current dB value is turned back into linear volume, so interpolation runs on
            // 0..1; -6 dB gives about 0.5.
            float start = Mathf.Pow(10f, db / 20f);
            for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
            {
                MasterMixer.SetFloat(mixerName, ToDecibel(Mathf.Lerp(start, volume, t / duration)));
                yield return null;
            }
            MasterMixer.SetFloat(mixerName, ToDecibel(volume));
            // Drops its entry on completion, so a later fade on this name finds nothing to stop.
            _mixerFades.Remove(mixerName);
        }
    }
}
