/*
 * Runs one game-flow action per button, chosen by Type, when the UIButton on the same object is
 * clicked. Awake first adapts Type and the child label to the current context. It turns
 * NextMission into CompletedDifficulty at mission 23 and, when VariableState is set, relabels
 * restart and abort buttons for endless or mission play. OnClick then dispatches on the possibly
 * rewritten Type to EventManager, MenuManager, EndlessManager or LoadInScenes.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.UI;

[RequireComponent(typeof(UIButton))]
public class GamePlayButtonUI : MonoBehaviour {

    public enum ButtonType
    {
        NextMission,
        RestartMission,
        UpradeMenu,
        LoadMenu,
        CompletedDifficulty,
        NextWave,
        QuitEndless,
        ReplayEndless,
        EndEndless,
        LoadMissionMap
    }

    public ButtonType Type = ButtonType.NextMission;
    protected UIButton UIButton;
    public bool VariableState = false;

    /// <summary>
    /// Type is adjusted only here, so a later change to it skips the relabelling, but OnClick still
    /// acts on the new value.
    /// </summary>
    protected virtual void Awake()
    {
        UIButton = GetComponent<UIButton>();
        UIButton.onClick.AddListener(OnClick);

        switch (Type)
        {
            case ButtonType.NextMission:
                {
                 
                    int currentMission = LoadInScenes.Instance.CurrentMission;

                    // When CurrentMission is 23, the button completes the difficulty instead of
                    // loading a next mission.
                    if (currentMission == 23)
                    {
                        Type = ButtonType.CompletedDifficulty;
                    }
                }
                break;
            case ButtonType.RestartMission:
                {
                    Text text = GetComponentInChildren<Text>();

                    // The child label is rewritten only when VariableState is set; otherwise the
                    // button keeps its authored text and Type.
                    if (VariableState)
                    {
                        if (EndlessManager.Instance != null)
                        {
                            text.text = I2.Loc.ScriptLocalization.Get("Pause Screen/End Run Button");
                            // In an endless run the restart button ends the run instead, and a
                            // click reports the current wave as failed.
                            Type = ButtonType.EndEndless;
                        }
                        else
                        {
                            text.text = I2.Loc.ScriptLocalization.Get("Pause Screen/Restart Mission Button");
                        }
                    }
                }
                break;
            case ButtonType.LoadMenu:
                {
                    Text text = GetComponentInChildren<Text>();
 
                    // Unlike RestartMission, only the label changes here; a click still loads the
                    // menu.
                    if (VariableState)
                    {
                        if (EndlessManager.Instance != null)
                        {
                            text.text = I2.Loc.ScriptLocalization.Get("Pause Screen/Abort Endless Button");
                        }
                        else
                        {
                            text.text = I2.Loc.ScriptLocalization.Get("Pause Screen/Abort Mission Button");
                        }
                    }
                }
                break;
        }
    }

    protected virtual void OnClick()
    {
        switch (Type)
        {
            case ButtonType.NextMission:
                EventManager.LoadNextMission();
                break;
            case ButtonType.RestartMission:
                EventManager.RestartMission();
                break;
            case ButtonType.UpradeMenu:
                {
                    MenuManager.OpenMenuInScene("Upgrades", "GUI", null);
                    EventManager.LoadMenu();
                }
                break;
            case ButtonType.LoadMenu:
                EventManager.LoadMenu();
                break;
            case ButtonType.CompletedDifficulty:
                EventManager.DifficultyCompleted();
                break;
            case ButtonType.NextWave:
                MenuManager.Instance.CloseMenu("WaveComplete");
                EndlessManager.Instance.LoadNextWave();
                break;
            case ButtonType.QuitEndless:
                // Opens the EndofEndless menu rather than leaving the run directly.
                MenuManager.Instance.OpenMenu("EndofEndless", true, true);
                break;
            case ButtonType.ReplayEndless:
                EventManager.RestartEndless();
                break;
            case ButtonType.EndEndless:
                {
                    // Restores normal time flow before closing the current menu and reporting the
                    // current wave as failed.
                    Time.timeScale = 1;
                    MenuManager.Instance.CloseCurrentMenu(false);

                    EventManager.WaveFailed(EndlessManager.Instance.CurrentWave);
                }
                break;
            case ButtonType.LoadMissionMap:
                LoadInScenes.Instance.LoadMissionMap();
                break;
        }
    }   
}
