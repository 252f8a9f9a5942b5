/*
 * Pairs a scene name with the id-tagged sound settings for that scene.
 */
using UnityEngine;

namespace WelbeVel.Audio
{
    public class SceneAudio
    {
        public string SceneName;
        public SoundIdSettings[] AudioSettings;
    }
}
