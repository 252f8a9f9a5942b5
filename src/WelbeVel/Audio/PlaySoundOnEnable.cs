/*
 * Plays one clip from a list each time the object is enabled, on an AudioSource that Awake routes
 * into the mixer group AudioManager returns for SoundType. OnEnable plays at once when Delay is 0,
 * or schedules PlaySound after Delay seconds. PlaySound picks a clip by PlayType, can randomize
 * pitch and volume within the MinMax ranges, plays it as a one-shot and, if DisableOnComplete is
 * set, deactivates the object once the clip's length has passed. _orderCount lives on the
 * component, so InOrder playback continues the cycle across enables.
 */
using UnityEngine;

namespace WelbeVel.Audio
{
    [RequireComponent(typeof(AudioSource))]
    public class PlaySoundOnEnable : MonoBehaviour
    {
        public SoundType SoundType;
        public PlayType PlayType;
        [Space]
        public float Delay;
        public bool DisableOnComplete;
        [Space]
        public MinMax RandomPitch;
        public MinMax RandomVolume;
        [Space]
        public AudioClip[] AudioClips;

        protected AudioSource _audioSource;
        protected int _orderCount;

        protected virtual void Awake()
        {
            _audioSource = GetComponent<AudioSource>();
            _audioSource.outputAudioMixerGroup = Singleton<AudioManager>.Instance.GetAudioMixerGroup(SoundType);
        }

        protected virtual void OnEnable()
        {
            if (Delay == 0)
            {
                PlaySound();
            }
            else
            {
                // Invoke looks the method up by its string name, so renaming PlaySound or
                // OnComplete silently breaks the delayed call.
                Invoke("PlaySound", Delay);
            }
        }

        protected virtual void PlaySound()
        {
            if (AudioClips.Length == 0)
            {
                return;
            }

            AudioClip audioClip = null;

            switch (PlayType)
            {
                case PlayType.InOrder:
                    audioClip = AudioClips[_orderCount];
                    // Mathf.Repeat wraps the index: with 3 clips, after playing index 2 the
                    // counter becomes 3, which wraps to 0.
                    _orderCount = (int)Mathf.Repeat(_orderCount + 1, AudioClips.Length);
                    break;
                case PlayType.Random:
                    // Random.value lies in [0,1], so the product is rounded and clamped to the
                    // last index: with 3 clips, 0.9 gives 2.7, which rounds to 3 and is clamped to
                    // 2.
                    int index =
                        Mathf.Min(Mathf.RoundToInt(Random.value * AudioClips.Length), AudioClips.Length - 1);
                    audioClip = AudioClips[index];
                    break;

                default:
                    break;
            }

            if (RandomPitch.Enable)
            {
                _audioSource.pitch = Random.Range(RandomPitch.Min, RandomPitch.Max);
            }

            if (RandomVolume.Enable)
            {
                _audioSource.volume = Random.Range(RandomVolume.Min, RandomVolume.Max);
            }

            _audioSource.PlayOneShot(audioClip);

            if (DisableOnComplete)
            {
                // The deactivation is timed by the clip length, not by the pitch-adjusted playback
                // time.
                Invoke("OnComplete", audioClip.length);
            }
        }

        protected virtual void OnComplete()
        {
            gameObject.SetActive(false);
        }
    }
}
