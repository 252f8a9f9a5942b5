/*
 * Plays a list of clips one after another on the attached AudioSource, from the first entry, when
 * scene loading finishes if PlayOnAwake is set. A non-looping entry starts a coroutine that waits
 * and then moves to the next entry, while a looping entry plays until stopped. Mission failure or
 * completion fades the volume to zero over half a second.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using WelbeVel.Audio;

public class AudioSequencePlayer : MonoBehaviour
{
	[HideInInspector]
	public List<AudioData> PlayList;

	private AudioSource source;

	private int PlayIndex = 0;

	private Coroutine checkTimeRoutine;

	public bool PlayOnAwake = true;

	void Awake()
	{
		source = GetComponent<AudioSource>();

		if (PlayOnAwake)
		{
			LoadInScenes.OnDoneHandler += OnStart;
		}

		MissionEvents.OnMissionFail += FadeOut;
		MissionEvents.OnMissionComplete += FadeOut;
	}

	void FadeOut()
	{
		source.DOFade(0,0.5f);
	}

	void OnStart()
	{
		Stop();
		Play();
	}

	public void Stop()
	{
		PlayIndex = 0;
		StopCheckTime();
		source.Stop();
	}

	void Play()
	{
		var playData = PlayList[PlayIndex];

		source.clip = playData.Clip;

		StopCheckTime();

		// A negative EndFrame (the default is -1) means wait for the full clip length; otherwise
		// EndFrame is waited as seconds, scaled by Time.timeScale because WaitForSeconds is used.
		if (!playData.Loop && playData.EndFrame < 0f)
		{
			checkTimeRoutine = StartCoroutine(CheckTime());
		}
		else if(!playData.Loop)
		{
			checkTimeRoutine = StartCoroutine(CheckTime(playData.EndFrame));
		}
		else
		{
			source.loop = true;
		}

		source.Play();

		// Restores full volume after an earlier FadeOut.
		source.volume = 1;

	}

	// Stops the wait for the current entry's end, so a restarted sequence does not advance twice.
	private void StopCheckTime()
	{
		if (checkTimeRoutine != null)
		{
			StopCoroutine(checkTimeRoutine);
			checkTimeRoutine = null;
		}
	}

	IEnumerator CheckTime()
	{
		source.loop = false;
		yield return new WaitForSeconds(source.clip.length);
		Next();
	}

	IEnumerator CheckTime(float l)
	{
		source.loop = false;
		yield return new WaitForSeconds(l);
		Next();
	}

	void Next()
	{
		PlayIndex++;

		Play();
	}

	private void OnDisable()
	{
		MissionEvents.OnMissionFail -= FadeOut;
		MissionEvents.OnMissionComplete -= FadeOut;

		if (PlayOnAwake)
		{
			LoadInScenes.OnDoneHandler -= OnStart;
		}
	}
}
