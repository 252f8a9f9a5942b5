/*
 * Binds two sliders to QualityManager while this component is enabled, and saves the settings when
 * it is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Audio;

namespace WelbeVel.Quality.UI
{
    public class QualitySettingsUI : MonoBehaviour
    {
        public Slider AntiAliasingSilder;
        public Slider TextureQuality;
        public AudioClip ButtonSound;

        protected virtual void OnEnable()
        {
            if (AntiAliasingSilder != null)
            {
                // Values are written to the sliders before the listeners are added, so this
                // initial sync does not call the handlers or play the button sound.
                AntiAliasingSilder.value = QualityManager.AntiAliasing;
                AntiAliasingSilder.onValueChanged.AddListener(OnAntiAliasingSilderChanged);
            }
            if (TextureQuality != null)
            {
                // The texture slider is inverted: it shows |limit − maxValue|. With maxValue 3, a
                // limit of 0 (full resolution) puts the slider at 3.
                TextureQuality.value = Mathf.Abs(Mathf.RoundToInt(QualityManager.TextureQuality) - Mathf.RoundToInt(TextureQuality.maxValue));
                TextureQuality.onValueChanged.AddListener(OnTextureQualityChanged);
            }
        }

        protected virtual void OnDisable()
        {
            if (AntiAliasingSilder != null)
            {
                AntiAliasingSilder.onValueChanged.RemoveListener(OnAntiAliasingSilderChanged);
            }
            if (TextureQuality != null)
            {
                TextureQuality.onValueChanged.RemoveListener(OnTextureQualityChanged);
            }
            // Settings are saved each time the panel is disabled.
            QualityManager.Save();
        }

        protected void OnAntiAliasingSilderChanged(float value)
        {
            QualityManager.AntiAliasing = Mathf.RoundToInt(value);
            AudioManager.Instance.PlayOneShot(ButtonSound, 1f, SoundType.UI);
        }

        protected void OnTextureQualityChanged(float value)
        {
            // This is the inverse of the mapping in OnEnable. With maxValue 3, slider value 1 sets
            // a limit of 2.
            QualityManager.TextureQuality = Mathf.Abs(Mathf.RoundToInt(value) - Mathf.RoundToInt(TextureQuality.maxValue));
            AudioManager.Instance.PlayOneShot(ButtonSound, 1f, SoundType.UI);
        }
    }
}
