/*
 * Shows an end-of-difficulty screen when a difficulty is completed; the Veteran check picks either
 * the highest-difficulty-done panel or the higher-difficulty-available panel. The button handlers
 * return to the menu, open the mission list or start the next difficulty.
 */
using UnityEngine;
using WelbeVel.UI;
using BehaviorDesigner.Runtime;
using UnityEngine.UI;

public class DifficultyFinished : MonoBehaviour {

    public GameObject GameCompletedScreen;
    public GameObject HigherDifficultyAvailable;
    public GameObject CompletedHighestDifficulty;

    public Text victoryText;

    private SharedInt difficulty;

	public void Start () {
		
	}
	
    public void OnEnable()
    {
        EventManager.OnDifficultyCompleted += EventManager_OnDifficultyCompleted;
    }

    public void OnDisable()
    {
        EventManager.OnDifficultyCompleted -= EventManager_OnDifficultyCompleted;
    }


    public void LoadMainMenu()
    {
        EventManager.LoadMenu();
    }

    public void LoadNewDifficulty()
    {
        // Steps up one difficulty, capped at 2: 0 becomes 1, 1 becomes 2 and 2 stays 2. Mission 3
        // is then set before the load.
        EventManager.SetDifficulty(Mathf.Min(LoadInScenes.Instance.Difficulty+1, 2));

        EventManager.SetMission(3);
        EventManager.LoadNextMission();
    }

    public void LoadMissions()
    {
        LoadInScenes.Instance.ShowMissionScreen = true;
        EventManager.LoadMenu();
    }

    void EventManager_OnDifficultyCompleted()
    {
        GameCompletedScreen.SetActive(true);

        if (LoadInScenes.Instance.Difficulty >= (int)DifficultyType.Veteran)
        {
            CompletedHighestDifficulty.SetActive(true);
        } else
        {
            HigherDifficultyAvailable.SetActive(true);
        }
    }

}
