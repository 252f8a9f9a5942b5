/*
 * Serializable settings types: a clip with a volume limited to 0–1 in the Inspector, a subclass
 * that adds a string id, and a list of such id-tagged settings grouped under one SoundType.
 */
using UnityEngine;

namespace WelbeVel.Audio
{
    [System.Serializable]
    public class SoundClipSettings
    {
        public AudioClip AudioClip;
        [Range(0, 1)]
        public float volume = 1f;
    }

    [System.Serializable]
    public class SoundIdSettings : SoundClipSettings
    {
        public string id;
    }

    [System.Serializable]
    public class SoundTypeList
    {
        public SoundType SoundType;
        public SoundIdSettings[] AudioSettings;
    }
}
