/*
 * Loads and unloads the game's scene sets: hub, mission map, tutorials, matchmaker, endless mode,
 * treasure hunts and regular battles. Most load methods kill running tweens, clear the shared
 * asyncOperators list, queue a base scene plus additive overlays, and start ProcessSceneLoading.
 * That coroutine shows the loading screen and waits for every queued operation. It then hides the
 * screen or runs an ad-backed fake load, and raises OnDoneHandler. Next-mission, restart and menu
 * requests arrive as EventManager events subscribed while enabled. Battle maps are picked at
 * random, avoiding the index stored in lastCampaign.
 */
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using WelbeVel;
using WelbeVel.Audio;
using WelbeVel.Quests;
using WelbeVel.RemoteConfig;

/// <summary>
/// Load scenes into the game
/// Load the entire combat (map, ocean, ships, UI etc.)
/// Load the hub
/// </summary>
public class LoadInScenes : Singleton<LoadInScenes>
{
    /// <summary>
    /// Remote-config entry whose curScene stays empty until Validated runs and copies
    /// OnActiveSceneName into it.
    /// </summary>
    [System.Serializable]
    public class DynamicScene : RemoteConfigObject
    {
        public string OnActiveSceneName;

        [HideInInspector] public string curScene = string.Empty;

        public override void OnValidate(System.Action<object> callback = null, System.Action disabledCallback = null)
        {
            base.OnValidate(callback);
        }

        protected override void Validated()
        {
            curScene = OnActiveSceneName;
        }
    }

    /// <summary>
    /// Raised at the very end of ProcessSceneLoading, after every queued operation has finished and
    /// the loading screen has been hidden or handed to a fake load.
    /// </summary>
    public static event System.Action OnDoneHandler;
    
    [HideInInspector]
    public int CurrentMission { get; protected set; }
    [HideInInspector]
    public int CurrentCampaign { get; protected set; }
    /// <summary>
    /// Holds only the integer of the last difficulty received; the SharedInt object itself goes
    /// into GlobalVariables.
    /// </summary>
    [HideInInspector]
    public int Difficulty;

    public DynamicScene[] HolidayScenes;
    /// <summary>
    /// Remote switch read after each load; when it is missing, adsEnabled stays false and the
    /// loading screen is simply hidden.
    /// </summary>
    public RemoteConfigObject AdsEnabled;

    /// <summary>
    /// Opt-out that lasts for one load only: tutorial and matchmaker loads clear it, and
    /// ProcessSceneLoading sets it back to true once loading is done.
    /// </summary>
    public bool ShowAdvertisement;
    public bool ShowMissionScreen;
    
    /// <summary>
    /// Twelve entries, with each base map listed twice and its overcast variant once. A uniform
    /// pick therefore gives each base map 2/12 odds and each overcast map 1/12.
    /// </summary>
    string[] campaignNames =
    {
        "Battlemap_Coastline",
        "Battlemap_Coastline",
        "Battlemap_CoastlineOvercast",
        "Battlemap_Islands",
        "Battlemap_Islands",
        "Battlemap_IslandsOvercast",
        "Battlemap_OpenSea",
        "Battlemap_OpenSea",
        "Battlemap_OpenSeaOvercast",
        "Battlemap_Town",
        "Battlemap_Town",
        "Battlemap_TownOvercast",
        };
    /// <summary>
    /// Hub is listed twice, so the menu loads it with probability 2/3 and Hub_Halloween with 1/3.
    /// </summary>
    string[] hubNames =
    {
        "Hub",
        "Hub",
        "Hub_Halloween",
    };

    /// <summary>
    /// Index of the last randomly picked battle map. It starts at -1 so the first pick never counts
    /// as a repeat, and it also builds the CampaignN scene name to unload.
    /// </summary>
    int lastCampaign = -1;

    /// <summary>
    /// Operations of the current load. Each load method clears the list first; ProcessSceneLoading
    /// drops entries once isDone and finishes when the list is empty.
    /// </summary>
    List<AsyncOperation> asyncOperators = new List<AsyncOperation>();

    public string selectedCampaign;
    public string selectedMission;
    
    /// <summary>
    /// Loads the Initialization scene (first scene after the splash screen).
    /// </summary>
    public void LoadInitialization()
    {
        asyncOperators.Clear();
        // Single mode, so this scene replaces every scene that is loaded.
        asyncOperators.Add(SceneManager.LoadSceneAsync("Initialization"));
        StartCoroutine(ProcessSceneLoading());
    }
    protected override void Ini()
    {
        // Missions and campaigns are counted from 1.
        CurrentMission = 1;
        CurrentCampaign = 1;
    }
    void OnEnable()
    {
        // Handlers are added here and removed in OnDisable in matching pairs, so a disabled
        // instance receives no load requests.
        EventManager.OnSetCampaign += EventManager_SetCampaign;
        EventManager.OnSetDifficulty += EventManager_SetDifficulty;
        EventManager.OnSetMission += EventManager_SetMission;
        EventManager.OnLoadNextMission += EventManager_LoadNextMission;
        EventManager.OnRestartMission += EventManager_RestartMission;
        EventManager.OnLoadMenu += EventManager_LoadMenu;
        EventManager.OnRestartEndless += EventManager_RestartEndless;
    }
    void OnDisable()
    {
        EventManager.OnSetCampaign -= EventManager_SetCampaign;
        EventManager.OnSetDifficulty -= EventManager_SetDifficulty;
        EventManager.OnSetMission -= EventManager_SetMission;
        EventManager.OnLoadNextMission -= EventManager_LoadNextMission;
        EventManager.OnRestartMission -= EventManager_RestartMission;
        EventManager.OnLoadMenu -= EventManager_LoadMenu;
        EventManager.OnRestartEndless -= EventManager_RestartEndless;
    }
    void EventManager_SetCampaign(int item)
    {
        // The incoming value is zero-based and the stored campaign is one-based, e.g. 0 becomes 1.
        CurrentCampaign = item + 1;
    }
    void EventManager_SetMission(int item)
    {
        CurrentMission = item;
    }
    void EventManager_SetDifficulty(BehaviorDesigner.Runtime.SharedInt item)
    {
        Debug.Log("Difficulty is now: " + item.Value);
        GlobalVariables.Instance.SetVariable("DifficultyLevel", item);
        Difficulty = item.Value;
    }
    public void LoadMenu()
    {
        EventManager_LoadMenu();
    }
    void UnloadBaseScenes()
    {
        // Each overlay is checked with isLoaded first, so only overlays left over from the
        // previous load are unloaded.
        if (SceneManager.GetSceneByName("Essentials").isLoaded)
        {
            SceneManager.UnloadSceneAsync("Essentials");
        }
        if (SceneManager.GetSceneByName("VictoryAnimation").isLoaded)
        {
            SceneManager.UnloadSceneAsync("VictoryAnimation");
        }
        if (SceneManager.GetSceneByName("TreasureMapAnimation").isLoaded)
        {
            SceneManager.UnloadSceneAsync("TreasureMapAnimation");
        }
        if (SceneManager.GetSceneByName("TreasureAnimation").isLoaded)
        {
            SceneManager.UnloadSceneAsync("TreasureAnimation");
        }
        if (SceneManager.GetSceneByName("DefeatAnimation").isLoaded)
        {
            SceneManager.UnloadSceneAsync("DefeatAnimation");
        }
        if (SceneManager.GetSceneByName("EndlessClearAnimation").isLoaded)
        {
            SceneManager.UnloadSceneAsync("EndlessClearAnimation");
        }
        if (SceneManager.GetSceneByName("EndlessFailAnimation").isLoaded)
        {
            SceneManager.UnloadSceneAsync("EndlessFailAnimation");
        }
    }
    void UnloadMissionScenes(int mission, int campaign)
    {
        if (SceneManager.GetSceneByName("MissionDestroy").isLoaded)
        {
            SceneManager.UnloadSceneAsync("MissionDestroy");
        }
        // The name comes from lastCampaign, e.g. 5 gives Campaign5.
        if (SceneManager.GetSceneByName("Campaign" + lastCampaign).isLoaded)
        {
            SceneManager.UnloadSceneAsync("Campaign" + lastCampaign);
        }
    }
    void UnloadEndless()
    {
        if (SceneManager.GetSceneByName("Campaign4").isLoaded)
        {
            SceneManager.UnloadSceneAsync("Campaign4");
        }
        if (SceneManager.GetSceneByName("Endless").isLoaded)
        {
            SceneManager.UnloadSceneAsync("Endless");
        }
    }

    public void LoadEndless()
    {
        // Campaign4 loads in Single mode as the base, and the four other scenes are added on top
        // of it.
        DOTween.KillAll();
        asyncOperators.Clear();
        asyncOperators.Add(SceneManager.LoadSceneAsync("Campaign4"));
        asyncOperators.Add(SceneManager.LoadSceneAsync("Essentials", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("EndlessClearAnimation", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("EndlessFailAnimation", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("Endless", LoadSceneMode.Additive));
        StartCoroutine(ProcessSceneLoading());
    }

    public void ReloadAnimationScenes()
    {
        asyncOperators.Clear();
        // Only the two endless result scenes are dropped and queued again as fresh additive
        // copies; the rest of the loaded scenes stay in place.
        if (SceneManager.GetSceneByName("EndlessClearAnimation").isLoaded)
        {
            SceneManager.UnloadSceneAsync("EndlessClearAnimation");
        }
        if (SceneManager.GetSceneByName("EndlessFailAnimation").isLoaded)
        {
            SceneManager.UnloadSceneAsync("EndlessFailAnimation");
        }
        asyncOperators.Add(SceneManager.LoadSceneAsync("EndlessClearAnimation", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("EndlessFailAnimation", LoadSceneMode.Additive));
        StartCoroutine(ProcessSceneLoading());
    }

    public void LoadMissionMap()
    {
        LoadMissionMapScene();
    }
    public void LoadGameplay()
    {
        LoadScenes();
    }
    public void LoadTreasureGameplay()
    {
        LoadTreasureScenes();
    }
    void LoadScenes()
    {
        DOTween.KillAll();
        asyncOperators.Clear();

        // With no current enemy nothing is queued and no coroutine starts, so the loading screen
        // never appears. Tweens are already killed and the list already cleared at this point.
        if (PlayerData.CurrentEnemy == null)
        {
            return;
        }

        string environment;
        string mission;
        GetSceneNames(out environment, out mission);

        asyncOperators.Add(SceneManager.LoadSceneAsync(environment));
        asyncOperators.Add(SceneManager.LoadSceneAsync("Essentials", LoadSceneMode.Additive));
        // Main-quest enemies get the treasure-map result scene instead of the normal victory
        // scene; the defeat scene is loaded in both cases.
        if (PlayerData.CurrentEnemy.MainQuestEnemy)
        {
            asyncOperators.Add(SceneManager.LoadSceneAsync("TreasureMapAnimation", LoadSceneMode.Additive));
        }
        else
        {
            asyncOperators.Add(SceneManager.LoadSceneAsync("VictoryAnimation", LoadSceneMode.Additive));
        }
        asyncOperators.Add(SceneManager.LoadSceneAsync("DefeatAnimation", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync(mission, LoadSceneMode.Additive));
        StartCoroutine(ProcessSceneLoading());
    }

    void GetSceneNames(out string environment, out string mission)
    {
        // Story-quest enemies take both scenes from the current story quest entry, leaving the
        // random pick and lastCampaign untouched.
        if (PlayerData.CurrentEnemy != null && PlayerData.CurrentEnemy.IsStoryQuest)
        {
            StoryQuestProperties storyQuest = Singleton<Database>.Instance.StoryQuestline.StoryQuestLineProperties[Singleton<Account>.Instance.CurrentStoryQuestIndex];
            environment = storyQuest.EnvironmentSceneName;
            mission = storyQuest.MissionSceneName;
            return;
        }

        int index = lastCampaign;
        string[] usedCampaignNames;
        // Ships with the Spoopy ability draw only from the four overcast maps.
        if (Singleton<Account>.Instance.CurrentPlayerShipData.Ability == PlayerShipData.SpecialAbility.Spoopy)
        {
            usedCampaignNames = new string[]
            {
                "Battlemap_CoastlineOvercast",
                "Battlemap_IslandsOvercast",
                "Battlemap_OpenSeaOvercast",
                "Battlemap_TownOvercast",
            };
        }
        else
        {
            usedCampaignNames = campaignNames;
        }
        // The int overload of Random.Range excludes its upper bound, so the pick runs from 0 to
        // Length-1.
        index = Random.Range(0, usedCampaignNames.Length);
        if (index == lastCampaign)
        {
            // A repeat moves one step on and wraps: with 4 names and a last pick of 3, a new 3
            // becomes Mathf.Repeat(4, 4) = 0.
            index = (int)Mathf.Repeat(index + 1, usedCampaignNames.Length);
        }
        lastCampaign = index;
        environment = usedCampaignNames[index];
        // Battles outside the story path always use MissionDestroy as the mission overlay.
        mission = "MissionDestroy";
    }

    void LoadTreasureScenes()
    {
        DOTween.KillAll();
        asyncOperators.Clear();

        // The map and treasure scenes come from the quest for PlayerData.CurrentTreasureID, and
        // MissionHiddenTreasure is added last.
        Database.TreasureQuest quest = Database.Instance.GetTreasureQuest(PlayerData.CurrentTreasureID);
        TreasureData data = quest.TreasureData;
        asyncOperators.Add(SceneManager.LoadSceneAsync(data.MapScene));
        asyncOperators.Add(SceneManager.LoadSceneAsync("Essentials", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("TreasureAnimation", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("DefeatAnimation", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync(data.TreasureScene, LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("MissionHiddenTreasure", LoadSceneMode.Additive));

        StartCoroutine(ProcessSceneLoading());
    }

    void LoadMissionMapScene()
    {
        DOTween.KillAll();

        asyncOperators.Clear();
        asyncOperators.Add(SceneManager.LoadSceneAsync("MissionMap"));

        // The story overlay is added only when a quest is active, it is not a ReachLevel quest,
        // and the entry names a mission-map scene.
        if (QuestManager.StoryQuest != null && QuestManager.StoryQuest.QuestType != QuestType.ReachLevel)
        {
            StoryQuestProperties storyQuest = Singleton<Database>.Instance.StoryQuestline.StoryQuestLineProperties[Singleton<Account>.Instance.CurrentStoryQuestIndex];
            if (!string.IsNullOrEmpty(storyQuest.MissionMapSceneName))
            {
                asyncOperators.Add(SceneManager.LoadSceneAsync(storyQuest.MissionMapSceneName, LoadSceneMode.Additive));
            }
        }
        StartCoroutine(ProcessSceneLoading());
    }
    public void LoadMissionMapTutorial()
    {
        // Cleared so this load shows neither a banner nor an ad; ProcessSceneLoading restores it
        // afterwards.
        ShowAdvertisement = false;
        DOTween.KillAll();

        asyncOperators.Clear();
        Singleton<WelbeVel.LoadingScreen.LoadingScreen>.Instance.SetAdCooldown();
        asyncOperators.Add(SceneManager.LoadSceneAsync("MissionMap"));
        asyncOperators.Add(SceneManager.LoadSceneAsync("Tutorial", LoadSceneMode.Additive));
        StartCoroutine(ProcessSceneLoading());
    }
    public void LoadGameplayTutorial(int tutorialMission)
    {
        ShowAdvertisement = false;
        DOTween.KillAll();

        asyncOperators.Clear();
        Singleton<WelbeVel.LoadingScreen.LoadingScreen>.Instance.SetAdCooldown();
        asyncOperators.Add(SceneManager.LoadSceneAsync("Battlemap_Islands"));
        asyncOperators.Add(SceneManager.LoadSceneAsync("Essentials", LoadSceneMode.Additive));
        // The scene name is built from the number, e.g. 2 gives MissionTutorial2.
        asyncOperators.Add(SceneManager.LoadSceneAsync("MissionTutorial" + tutorialMission, LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("Tutorial", LoadSceneMode.Additive));
        StartCoroutine(ProcessSceneLoading());
    }
    public void LoadHubTutorial()
    {
        Debug.LogError("I think this is obsolete, otherwise turn this stuff back on");
    }
    public void LoadMatchMaker()
    {
        ShowAdvertisement = false;
        DOTween.KillAll();

        asyncOperators.Clear();
        asyncOperators.Add(SceneManager.LoadSceneAsync("MatchMaker"));
        StartCoroutine(ProcessSceneLoading());
    }

    void EventManager_LoadNextMission()
    {
        // Leftover overlays are unloaded first. The mission counter then advances and the campaign
        // is recomputed from it before the next battle loads.
        UnloadBaseScenes();
        UnloadEndless();
        UnloadMissionScenes(CurrentMission, CurrentCampaign);

        CurrentMission++;
        CurrentCampaign = GetCampaign(CurrentMission);

        LoadScenes();
    }
    /// <summary>
    /// Maps a one-based mission to its campaign: 1–3 → 1, 4–8 → 2, 9–13 → 3, 14–18 → 4, 19 and
    /// above → 5. For example, mission 9 gives 3; 0 and negative values give 1.
    /// </summary>
    int GetCampaign(int mission)
    {
        if (mission < 4)
        {
            return 1;
        }
        else if (mission < 9)
        {
            return 2;
        }
        else if (mission < 14)
        {
            return 3;
        }
        else if (mission < 19)
        {
            return 4;
        }
        else
        {
            return 5;
        }
    }

    IEnumerator ProcessSceneLoading()
    {
        // Read once at the start, so the no-ads state stays fixed for the whole load.
        bool noAds = Singleton<Account>.Instance.NoAds;
        Singleton<WelbeVel.LoadingScreen.LoadingScreen>.Instance.ShowLoadingScreen();
        if (!noAds && AAdsHandler.Instance != null && ShowAdvertisement)
        {
            AAdsHandler.Instance.ShowBannerAd(AAdsHandler.BannerPosition.Top);
        }
        // Waits one frame after showing the loading screen before raising EventManager.LoadScene
        // and polling the operations.
        yield return null;
        EventManager.LoadScene();
        while (asyncOperators.Count > 0)
        {
            // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
            for (int l = asyncOperators.Count - 1; l >= 0; l--)
            {
                if (asyncOperators[l].isDone)
                {
                    asyncOperators.RemoveAt(l);
                }
            }
            yield return null;
        }

        // adsEnabled turns true if the validation callback runs here. Once the remote value
        // has been checked, it takes the stored result.
        bool adsEnabled = AdsEnabled != null && AdsEnabled.DidCheck && AdsEnabled.IsActive;
        if (AdsEnabled != null && !AdsEnabled.DidCheck)
        {
            AdsEnabled.OnValidate((value) =>
            {
                adsEnabled = AdsEnabled.IsActive;
            });
        }

        Debug.Log("Ads enabled is: " + adsEnabled);

        // The ad-backed fake load runs only when the remote switch is on, the account shows ads,
        // and this load did not opt out; otherwise the screen is just hidden.
        if (adsEnabled && !noAds && ShowAdvertisement)
        {
            Singleton<WelbeVel.LoadingScreen.LoadingScreen>.Instance.LoadFake(null);
        }
        else
        {
            Singleton<WelbeVel.LoadingScreen.LoadingScreen>.Instance.HideLoadingScreen();
        }

        // Reset here so that only the one load that cleared it skips ads.
        ShowAdvertisement = true;

        if (AAdsHandler.Instance != null)
        {
            AAdsHandler.Instance.HideBannerAd();
        }

        if (OnDoneHandler != null)
        {
            OnDoneHandler();
        }
    }


    void EventManager_RestartMission()
    {
        // Unloads the same scenes as the next-mission path but keeps CurrentMission, then loads a
        // fresh battle whose map is picked at random again.
        UnloadBaseScenes();
        UnloadEndless();
        UnloadMissionScenes(CurrentMission, CurrentCampaign);
        
        LoadScenes();
    }

    void EventManager_RestartEndless()
    {
        // Unloads the base overlays and endless scenes, then loads the whole endless scene set
        // again.
        UnloadBaseScenes();
        UnloadEndless();

        LoadEndless();
    }

    void EventManager_LoadMenu()
    {
        // The chosen hub loads in Single mode as the base; HubEssentials and the optional overlays
        // are added to it.
        asyncOperators.Clear();


        int random = UnityEngine.Random.Range(0, hubNames.Length);
        string hubName = hubNames[random];
        asyncOperators.Add(SceneManager.LoadSceneAsync(hubName));

        asyncOperators.Add(SceneManager.LoadSceneAsync("HubEssentials", LoadSceneMode.Additive));

        // The story dialogue scene is added only while the flag is 0. The flag is set to 1 and
        // saved straight away, so every later menu load skips it.
        if (SecurePlayerPrefs.GetInt("Hub_tutorial", 0) == 0)
        {
            asyncOperators.Add(SceneManager.LoadSceneAsync("HubStoryDialogue", LoadSceneMode.Additive));

            SecurePlayerPrefs.SetInt("Hub_tutorial", 1);
            SecurePlayerPrefs.Save();
        }

        // The story hub overlay follows the same rule as on the mission map: an active quest, not
        // ReachLevel, with a non-empty scene name.
        if (QuestManager.StoryQuest != null && QuestManager.StoryQuest.QuestType != QuestType.ReachLevel)
        {
            StoryQuestProperties storyQuest = Singleton<Database>.Instance.StoryQuestline.StoryQuestLineProperties[Singleton<Account>.Instance.CurrentStoryQuestIndex];
            if (!string.IsNullOrEmpty(storyQuest.HubSceneName))
            {
                asyncOperators.Add(SceneManager.LoadSceneAsync(storyQuest.HubSceneName, LoadSceneMode.Additive));
            }
        }

		StartCoroutine(ProcessSceneLoading());
    }

    public string GetCurrentScene()
    {
        // After a Single-mode load, the active scene is the base scene that was loaded, not one of
        // the additive overlays.
        string sceneName = SceneManager.GetActiveScene().name;

        return sceneName;
    }
}
