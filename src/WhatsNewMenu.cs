/*
 * Shows one entry of Screens at a time, wrapping at both ends. On opening it records
 * Screens.Length as seen, which StartMenu subtracts to size its badge.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WhatsNewMenu : MonoBehaviour
{
	public GameObject[] Screens;
	private int index;

	private void OnEnable()
	{
		index = 0;
		for (int i = 0, amount = Screens.Length; i < amount; i++)
			Screens[i].SetActive(false);
		// Screens needs at least one entry, since the first is always shown.
		Screens[index].SetActive(true);

		SecurePlayerPrefs.SetInt("NewUpdatesAmount", Screens.Length);
	}

	public void Next()
	{
		Screens[index].SetActive(false);
		index++;
		if (index == Screens.Length)
			index = 0;

		Screens[index].SetActive(true);
	}

	public void Previous()
	{
		Screens[index].SetActive(false);
		index--;
		if (index < 0)
			index = Screens.Length - 1;

		Screens[index].SetActive(true);
	}
}
