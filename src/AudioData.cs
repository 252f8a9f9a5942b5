/*
 * One entry of an audio sequence: clip, looping flag and optional end time.
 */
using UnityEngine;

[System.Serializable]
public class AudioData
{
	public AudioClip Clip;
	public bool      Loop;
	public float EndFrame = -1;
}
