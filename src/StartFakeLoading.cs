/*
 * On start, runs a fake load with a forced ad, and once the ad closes or fails, unloads levelName
 * and hides the loading screen.
 */
using UnityEngine;
using WelbeVel.LoadingScreen;
using UnityEngine.SceneManagement;

public class StartFakeLoading : MonoBehaviour 
{
    public string levelName = "FakeLoading";
   
	// Use this for initialization
	void Start () 
	{
        LoadingScreen.Instance.LoadFake(UnloadLevel, true);
	}

    void UnloadLevel(string arg)
    {
        Debug.Log("StartFakeLoading - UnLoadLevel");
        // The string passed in by the ad event is ignored.
        SceneManager.UnloadScene(levelName);
        Resources.UnloadUnusedAssets();
        LoadingScreen.Instance.HideLoadingScreen();
    }
}
