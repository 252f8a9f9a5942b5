/*
 * Runs a mission-select screen. On enable it reads the unlocked level count, enables that many
 * mission buttons, hooks each button to select its mission, opens the episode page holding the
 * latest unlocked mission and restores the stored difficulty toggle. Turning to another page
 * broadcasts the campaign and picks a mission inside that page's range. Selecting a mission stores
 * it as a 1-based number, broadcasts it, moves the button highlight and rebuilds the difficulty
 * controls, which can lower the stored difficulty. StartMission loads gameplay only for a mission
 * within the unlocked count.
 */
using System.Collections.Generic;
using System;
using WelbeVel;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

using WelbeVel.UI;

public class CanPlayMission : MonoBehaviour
{
    /// <summary>
    /// Holds the unlocked level count from LevelManager, not a selection; a button whose 0-based
    /// index is below it is playable.
    /// </summary>
    protected int currentLevel = 0;
    protected UIButton lastButton;

    public UIToggleGroup DifficultyToggleGroup;
    public List<UIButton> buttons = new List<UIButton>();
    protected UISwitchMenu _switchMenu;

    [Header("UI")]
    public Text EpisodeNumber;

    [Space]
    public GameObject NormalCompleted;
    public GameObject HardCompleted;
    public GameObject VeteranCompleted;

    public GameObject HardLocked;
    public GameObject VeteranLocked;

    public UIButton HardButton;
    public UIButton VeteranButton;

    /// <summary>
    /// 1-based number of the chosen mission. SetMission sets it, and the difficulty UI, difficulty
    /// changes and StartMission read it.
    /// </summary>
    int selectedLevel;

    protected virtual void Awake()
    {
        // Needs a UISwitchMenu on the same GameObject; its page index is the 0-based episode
        // number.
        _switchMenu = GetComponent<UISwitchMenu>();
        _switchMenu.OnIndexChanged.AddListener(OnMenuChanged);
        if (DifficultyToggleGroup != null)
        {
            DifficultyToggleGroup.OnSelected += OnDifficultyChanged;
        }
    }

    private void OnEnable()
    {
        Initialize();
        // Initialize runs on each enable and again on every faction change, so the screen is
        // rebuilt from current progress both times.
        EventManager.OnFactionChanged += EventManager_OnFactionChanged;
    }

    private void OnDisable()
    {
        EventManager.OnFactionChanged -= EventManager_OnFactionChanged;
    }

    private void EventManager_OnFactionChanged(int item)
    {
        Initialize();
    }

    void Initialize()
    {

        currentLevel = LevelManager.Instance.UnlockedLevels;

        SetButtonsActive();
        SetButtonsOnClickEvents();
        SetEpisode(currentLevel);

        DifficultyToggleGroup.SelectedIndex = Singleton<LoadInScenes>.Instance.Difficulty;
    }

    protected void SetEpisode(int currentLevel)
    {
        // Pages follow the unlocked count: below 4 gives page 0, 4 to 8 page 1, 9 to 13 page 2, 14
        // to 18 page 3, higher page 4; for example, 6 unlocked opens page 1.
        if (currentLevel < 4)
        {
            _switchMenu.SetSelection(0);
        }
        else if (currentLevel < 9)
        {
            _switchMenu.SetSelection(1);
        }
        else if (currentLevel < 14)
        {
            _switchMenu.SetSelection(2);
        }
        else if (currentLevel < 19)
        {
            _switchMenu.SetSelection(3);
        }
        else
        {
            _switchMenu.SetSelection(4);
        }
        // Selects the latest unlocked mission: with 6 unlocked this is button index 5, mission 6.
        SetMission(currentLevel - 1);
    }

    protected void SetButtonsOnClickEvents()
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            // Copies the loop variable so each listener keeps its own index instead of sharing the
            // final value of i.
            int tempInt = i;
            buttons[i].onClick.AddListener(() => SetMission(tempInt));
        }
    }

    protected void OnMenuChanged(int index)
    {
        RectTransform trans = _switchMenu.Menus[index];
        EventManager.SetCampain(index);

        if (EpisodeNumber != null)
            EpisodeNumber.text = ScriptLocalization.Get("Missions Screen/Episode Text").Replace("%", (index + 1).ToString());

        // Each page clamps the latest unlocked index into its own range (0–2, 3–7, 8–12, 13–17,
        // 18–22). With 6 unlocked, temp is 5: page 0 picks 2 and page 1 picks 5. Page 2 picks 8,
        // which is mission 9, past the unlocked count, so StartMission refuses it.
        int temp = currentLevel - 1;
        switch (index+1)
        {
            case 1:
                SetMission(Mathf.Clamp(temp, 0, 2));
                break;
            case 2:
                SetMission(Mathf.Clamp(temp, 3, 7));
                break;
            case 3:
                SetMission(Mathf.Clamp(temp, 8, 12));
                break;
            case 4:
                SetMission(Mathf.Clamp(temp, 13, 17));
                break;
            case 5:
                SetMission(Mathf.Clamp(temp, 18, 22));
                break;
        }

    }

    protected void SetDifficultyUnlockedUI(int index)
    {
        
        if (LevelManager.Instance != null)
        {
            // Passes the 1-based mission number. A result above 0 opens Hard and above 1 opens
            // Veteran, and each also needs the mission to offer that difficulty.
            int unlockedDifficulties = LevelManager.Instance.GetDifficultyUnlocked(index + 1);
            MissionDataObject mission = Singleton<Database>.Instance.GetMission(selectedLevel);

            bool completed = LevelManager.IsLevelCompleted(selectedLevel, (int)DifficultyType.Normal);
            if (NormalCompleted != null)
                NormalCompleted.SetActive(completed);

            bool hasHard = mission.HasDifficulty((int)DifficultyType.Hard);
            completed = LevelManager.IsLevelCompleted(selectedLevel, (int)DifficultyType.Hard);

            if (HardCompleted != null)
                HardCompleted.SetActive(completed  && hasHard);

            if (HardButton != null)
            {
                bool canPlayHard = unlockedDifficulties > 0 && hasHard;
                HardButton.Interactable = canPlayHard;

                // HardLocked, and VeteranLocked below, are used without a null check, so each must
                // be set whenever its button is.
                HardLocked.SetActive(!canPlayHard);
            }

            bool hasVeteran = mission.HasDifficulty((int)DifficultyType.Veteran);
            completed = LevelManager.IsLevelCompleted(selectedLevel, (int)DifficultyType.Veteran);

            if (VeteranCompleted != null)
                VeteranCompleted.SetActive(completed && hasVeteran);

            if (VeteranButton != null)
            {
                bool canPlayVeteran = unlockedDifficulties > 1 && hasVeteran;
                VeteranButton.Interactable = canPlayVeteran;
                VeteranLocked.SetActive(!canPlayVeteran);
            }


            // Fix difficulty
            int newSelectedDifficulty = Singleton<LoadInScenes>.Instance.Difficulty;

            // Downgrades step by step: a stored 2 on a mission with neither Veteran nor Hard falls
            // to 1, then to 0.
            if (newSelectedDifficulty == 2)
            {
                if(!hasVeteran || unlockedDifficulties < 2)
                {
                    newSelectedDifficulty = 1;
                }
            }

            if (newSelectedDifficulty == 1)
            {
                if (!hasHard || unlockedDifficulties < 1)
                {
                    newSelectedDifficulty = 0;
                }
            }

            // Only a changed value is written back, shown on the toggle and followed by a new
            // mission broadcast, so mission listeners recompute for the new difficulty.
            if(newSelectedDifficulty != Singleton<LoadInScenes>.Instance.Difficulty)
            {
                Singleton<LoadInScenes>.Instance.Difficulty = newSelectedDifficulty;
                DifficultyToggleGroup.SelectedIndex = newSelectedDifficulty;
                EventManager.SetMission(selectedLevel);
            }
        }

    }

    protected void OnDifficultyChanged(int index)
    {
        // Broadcasts the difficulty before the mission, so listeners that react to the mission
        // already see the new difficulty.
        EventManager.SetDifficulty(index);
        EventManager.SetMission(selectedLevel);
    }

    public void StartMission()
    {
        // selectedLevel is 1-based and UnlockedLevels is a count, so mission 6 starts with 6
        // unlocked but mission 9 does not.
        if (selectedLevel > LevelManager.Instance.UnlockedLevels)
            return;

        Singleton<LoadInScenes>.Instance.ShowAdvertisement = false;
        Singleton<LoadInScenes>.Instance.LoadGameplay();
    }

    protected void SetMission(int index)
    {
        selectedLevel = index + 1;
        EventManager.SetMission(index + 1);

        // The chosen button is the one left with Selected false, and the previous choice goes back
        // to true, matching how SetButtonsActive marks unlocked buttons.
        if (lastButton != null) lastButton.Selected = true;
        buttons[index].Selected = false;
        lastButton = buttons[index];
        
        SetDifficultyUnlockedUI(index);
    }

    void SetButtonsActive()
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            // Only the first currentLevel buttons become clickable; the rest stay visible but
            // disabled.
            if (i < currentLevel)
            {
                buttons[i].Interactable = true;
                buttons[i].Selected = true;
            }
            else
            {
                buttons[i].Interactable = false;
            }
        }
    }
}
