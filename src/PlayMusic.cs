using UnityEngine;
using WelbeVel;
using WelbeVel.Audio;

/// <summary>
/// Plays one of Music (in order over the plays, or at random) through the AudioManager's music
/// channel when it starts; StopMusic fades it out.
/// </summary>
public class PlayMusic : MonoBehaviour
{
    public AudioClip[] Music;
    public PlayType PlayType;
    public float FadeTime = 1f;

    private static int played;

    protected virtual void Start()
    {
        if (Music == null || Music.Length == 0)
        {
            return;
        }
        int index = PlayType == PlayType.Random ? Random.Range(0, Music.Length) : played++ % Music.Length;
        Singleton<AudioManager>.Instance.CrossFadeMusic(Music[index], FadeTime);
    }

    public void StopMusic()
    {
        Singleton<AudioManager>.Instance.CrossFadeMusic(null, FadeTime);
    }
}
