/*
 * Volume settings panel. OnEnable fills each configured Slider from AudioManager's stored volume
 * for its SoundType and subscribes to value changes. OnValueChanged writes the slider's value back
 * to AudioManager and may play a throttled preview clip. OnDisable asks AudioManager to save, so
 * changes are saved when the panel closes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WelbeVel.Audio.UI
{
    public class AudioSettingsUI : MonoBehaviour
    {
        public AudioSlider[] AudioSliders;

        protected virtual void OnDisable()
        {
            Singleton<AudioManager>.Instance.Save();
        }

        protected virtual void OnEnable()
        {
            for (int i = 0; i < AudioSliders.Length; i++)
            {
                AudioSlider item = AudioSliders[i];
                if (item.Slider == null)
                {
                    continue;
                }

                item.Slider.value = Singleton<AudioManager>.Instance.GetVolume(item.SoundType);
                // Copying the index gives each listener closure its own slider index instead of
                // the shared loop variable.
                int tempIndex = i;
                item.Slider.onValueChanged.AddListener((v) => { OnValueChanged(i, tempIndex); });
            }
        }

        protected virtual void OnValueChanged(float value, int index)
        {
            var audioSlider = AudioSliders[index];
            Singleton<AudioManager>.Instance.SetVolume(audioSlider.SoundType, audioSlider.Slider.value);

            if (audioSlider.SoundType == SoundType.FX)
            {
                // The FX slider also drives the Voice volume; no separate Voice slider is needed
                // for that.
                Singleton<AudioManager>.Instance.SetVolume(SoundType.Voice, audioSlider.Slider.value);
            }

            // The preview clip is throttled: with AudioClipDelay 0.1 and a last play at 5.00 s,
            // dragging plays it again only once Time.time passes 5.10.
            if (audioSlider.AudioClip != null && audioSlider.time + audioSlider.AudioClipDelay < Time.time)
            {
                Singleton<AudioManager>.Instance.PlayOneShot(audioSlider.AudioClip, 1f, audioSlider.SoundType, 1f);
                audioSlider.time = Time.time;
            }
        }

        [System.Serializable]
        public class AudioSlider
        {
            public SoundType SoundType;
            public Slider Slider;
            public AudioClip AudioClip;
            [HideInInspector]
            public float time;
            public float AudioClipDelay = 0.1f;
        }
    }
}
