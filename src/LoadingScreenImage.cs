/*
 * Each time the object is enabled, it shows the next texture from Screens in turn and wraps back
 * to the first after the last.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Audio;
using WelbeVel.Tools;
using WelbeVel.Utility;

public class LoadingScreenImage : MonoBehaviour

{
	public Texture[] Screens;
	private int lastIndex = 0;
	RawImage image;
	private void Awake ()
	{
		image = GetComponent<RawImage>();

	}

	private void OnEnable()
	{
		image.texture = Screens [lastIndex];
		lastIndex++;
		if (lastIndex == Screens.Length) {
			lastIndex = 0;
		}
	}
		
}
