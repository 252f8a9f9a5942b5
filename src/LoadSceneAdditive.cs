/*
 * On Awake, loads every scene in Scenes additively, waits one frame, then makes the first scene
 * active; an empty array loads nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneAdditive : MonoBehaviour
{

	public string[] Scenes;

	private void Awake()
	{
		StartCoroutine(LoadScenes());
	}

	IEnumerator LoadScenes()
	{
		if (Scenes.Length > 0)
		{
			SceneManager.LoadScene(Scenes[0], LoadSceneMode.Additive);

			for (int index = 1; index < Scenes.Length; index++)
			{
				SceneManager.LoadScene(Scenes[index], LoadSceneMode.Additive);
			}

			yield return null;
			SceneManager.SetActiveScene(SceneManager.GetSceneByName(Scenes[0]));
		}
	}

}
