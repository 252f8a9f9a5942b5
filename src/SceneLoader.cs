/*
 * Keeps one instance alive across scene loads, and later copies destroy their own GameObject.
 * LoadScenes replaces everything with the first scene unless told to add it, and adds the rest.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using BehaviorDesigner.Runtime;

public class SceneLoader : MonoBehaviour
{
	public static SceneLoader Instance = null;

  void Awake()
  {
    if(Instance != null)
      Destroy(gameObject);
    else
    {
      Instance = this;
      DontDestroyOnLoad( Instance );
    }
  }

  public void LoadScenes(string[] _scenes, bool _loadFirstSceneAdditive = false)
  {
		SceneManager.LoadSceneAsync( _scenes[0] , _loadFirstSceneAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single );
		for (int i = 1; i < _scenes.Length; i++)
			SceneManager.LoadSceneAsync( _scenes[i], LoadSceneMode.Additive);
	}

}
