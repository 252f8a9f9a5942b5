/*
 * Singleton that keeps the anti-aliasing and texture quality settings, stored in PlayerPrefs as
 * XML under "QualityData". The static properties load the data lazily before any read or write.
 * Setting TextureQuality, and loading, apply the value to QualitySettings.masterTextureLimit at
 * once. AntiAliasing is only stored here. Changes persist only when Save is called.
 */
using System;
using UnityEngine;
using WelbeVel.Serialize;

namespace WelbeVel.Quality
{
    public class QualityManager : Singleton<QualityManager>
    {
        [Serializable]
        public class QualityData
        {
            public int AntiAliasing;
            public int TextureQuality;
        }

        protected QualityData qualityData;

        public static int AntiAliasing
        {
            get
            {
                Instance.LoadIfNotLoaded();
                return Instance.qualityData.AntiAliasing;
            }
            set
            {
                Instance.LoadIfNotLoaded();
                Instance.qualityData.AntiAliasing = value;
            }
        }

        public static int TextureQuality
        {
            get
            {
                Instance.LoadIfNotLoaded();
                return Instance.qualityData.TextureQuality;
            }
            set
            {
                Instance.LoadIfNotLoaded();
                Instance.qualityData.TextureQuality = value;
                // In masterTextureLimit, 0 means full-resolution textures and each step up drops
                // one mipmap level, so 1 means half resolution.
                QualitySettings.masterTextureLimit = value;
            }
        }

        protected override void Ini()
        {
        }

        private void Start()
        {
            Load();
        }

        public static void Save()
        {
            // Save does nothing while nothing is loaded, so stored prefs are not overwritten with
            // defaults.
            if (Instance.qualityData != null)
            {
                PlayerPrefs.SetString("QualityData", SerializeToString.XmlSerializeToString(Instance.qualityData));
                PlayerPrefs.Save();
            }
        }

        public static void Load()
        {
            // If the deserializer returns null, for instance when no key is stored, a new
            // QualityData with zeroed fields is used.
            Instance.qualityData = SerializeToString.XmlDeserializeFromString<QualityData>(PlayerPrefs.GetString("QualityData", string.Empty)) ?? new QualityData();
            QualitySettings.masterTextureLimit = Instance.qualityData.TextureQuality;
        }

        protected void LoadIfNotLoaded()
        {
            if (qualityData == null)
            {
                Load();
            }
        }
    }
}
