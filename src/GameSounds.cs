/*
 * Plays combat sounds: a random clip at a random pitch whenever guns fire, and hit or destroy
 * clips throttled so that requests within a random 0.1 to 0.25 second gap are dropped.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Audio;

public class GameSounds : MonoBehaviour {

	public static GameSounds Instance;

	public AudioClip[] FireSounds;
	public float PitchMin;
	public float PitchMax;

	/// <summary>
	/// Starting five seconds in the past lets the first hit or destroy request play at once.
	/// </summary>
	private float lastHitFireTime = -5f;
	private float lastDestroyFireTime = -5f;
	
	private float randomHitWait;
	private float randomDestroyWait; 
	
		

	private void Awake() {
		
		//for sporedic firing sounds
		
		Instance = this;
		randomHitWait = Random.Range(0.1f, 0.25f);
		randomDestroyWait = Random.Range(0.1f, 0.25f);
	}

	private void OnEnable() {
		EventManager.OnGunsFired += EventManager_OnGunsFired;
	}

	private void OnDisable() {
		EventManager.OnGunsFired -= EventManager_OnGunsFired;
	}

	private void EventManager_OnGunsFired(float item) {

		float randomPitch = Random.Range(PitchMin, PitchMax);
		// FireSounds must not be empty; the integer Random.Range excludes its upper bound, so
		// every clip index is reachable.
		Singleton<AudioManager>.Instance.PlayOneShot(FireSounds[Random.Range(0, FireSounds.Length)], 1.0f, SoundType.FX, randomPitch);
	}

	public void PlayHitFX(AudioClip clip)
	{
		// Real time keeps throttling working when timeScale is zero; a new random gap is drawn
		// after each sound.
		if (lastHitFireTime + randomHitWait <= Time.realtimeSinceStartup)
		{
			Singleton<AudioManager>.Instance.PlayOneShot(clip, 1.0f, SoundType.FX, 1.0f);

			lastHitFireTime = Time.realtimeSinceStartup;
			randomHitWait = Random.Range(0.1f, 0.25f);
		}
	}

	public void PlayDestroyFX(AudioClip clip)
	{
		if (lastDestroyFireTime + randomDestroyWait <= Time.realtimeSinceStartup)
		{
			Singleton<AudioManager>.Instance.PlayOneShot(clip, 0.2f, SoundType.FX, 1.0f);

			lastDestroyFireTime = Time.realtimeSinceStartup;
			randomDestroyWait = Random.Range(0.1f, 0.25f);
		}
	}

}
