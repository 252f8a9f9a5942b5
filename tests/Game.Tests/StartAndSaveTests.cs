using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.UI;
using Xunit;

public class StartAndSaveTests
{
    [Fact]
    public void NewGameOverASaveWarnsThenWipesProgressButKeepsPurchasedGold()
    {
        TestHost.NewSave();
        SecurePlayerPrefs.SetInt("SaveGameExists", 1);
        SecurePlayerPrefs.SetInt("PurchasedCurrency", 300);
        SecurePlayerPrefs.SetInt("HardCurrency", 1000);
        SecurePlayerPrefs.SetInt("Level", 7);
        SecurePlayerPrefs.Save();
        TestHost.Restart();
        var scenes = Boot();
        StartMenu menu = NewStartMenu();
        Engine.Step();
        Assert.True(menu.Continuebutton.interactable);

        menu.NewGameButton();
        Assert.True(menu.NewGameWarning.activeSelf);
        menu.DoRestart();
        Assert.True(Engine.RunUntil(() => scenes.Contains("Essentials"), 120));
        Engine.RunFrames(10);

        TestHost.Restart();
        Assert.Equal(300, SecurePlayerPrefs.GetInt("HardCurrency"));
        Assert.Equal(0, SecurePlayerPrefs.GetInt("Level"));
    }

    [Fact]
    public void ContinueLoadsTheHub()
    {
        TestHost.NewSave();
        SecurePlayerPrefs.SetInt("SaveGameExists", 1);
        SecurePlayerPrefs.SetInt("CurrentStoryQuestIndex", 1);
        SecurePlayerPrefs.Save();
        var scenes = Boot();
        StartMenu menu = NewStartMenu();
        Engine.Step();
        menu.ContinueButton();
        Assert.True(Engine.RunUntil(() => scenes.Contains("HubEssentials"), 120));
        Assert.Contains(scenes[0], new[] { "Hub", "Hub_Halloween" });
    }

    [Fact]
    public void ProgressIsSavedOnPauseAndLoadedOnTheNextStart()
    {
        TestHost.NewSave();
        Boot();
        Account account = Singleton<Account>.Instance;
        account.CurrentShipId.Property = "HMS_Draver";
        Assert.Equal("El_Gigante", SecurePlayerPrefs.GetString("CurrentShipId", "El_Gigante"));
        Engine.SendApplicationPause(true);

        TestHost.Restart();
        Boot();
        Assert.Equal("HMS_Draver", Singleton<Account>.Instance.CurrentShipId.Property);
    }

    [Fact]
    public void ABattleLoadsItsScenesBehindTheLoadingScreen()
    {
        TestHost.NewSave();
        var scenes = Boot();
        PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(Singleton<Database>.Instance.StoryQuestline.StoryQuestLineProperties[0]);
        Singleton<LoadInScenes>.Instance.LoadGameplay();
        Engine.Step();
        GameObject overlay = Singleton<WelbeVel.LoadingScreen.LoadingScreen>.Instance.OverLay;
        Assert.True(overlay.activeSelf);
        Assert.True(Engine.RunUntil(() => !overlay.activeSelf, 120));
        Assert.Equal(new[] { "Battlemap_Coastline", "Essentials", "VictoryAnimation", "DefeatAnimation", "MissionStory1" }, scenes);
        Assert.Equal("Battlemap_Coastline", SceneManager.GetActiveScene().name);
    }

    // The persistent managers of the Boot scene, as the data files hold them; returns the scenes loaded from now on.
    private static List<string> Boot()
    {
        TestHost.Boot("Database", "CloudDatabase", "Account", "RemoteConfig", "IAPManager", "LoadingScreen", "LoadInScenes");
        var scenes = new List<string>();
        SceneManager.sceneLoaded += (s, m) => scenes.Add(s.name);
        return scenes;
    }

    private static StartMenu NewStartMenu()
    {
        var go = new GameObject("StartMenu");
        go.SetActive(false);
        StartMenu menu = go.AddComponent<StartMenu>();
        menu.Continuebutton = new GameObject("Continue").AddComponent<Button>();
        menu.NewGameWarning = new GameObject("NewGameWarning");
        menu.NewGameWarning.SetActive(false);
        menu.WatchTutorial = new GameObject("WatchTutorial");
        menu.NoCloudDataWarning = new GameObject("NoCloudDataWarning");
        menu.NewMessageNotification = new GameObject("NewMessageNotification");
        menu.NewMessageAmount = new GameObject("NewMessageAmount").AddComponent<Text>();
        var whatsNew = new GameObject("WhatsNew");
        whatsNew.SetActive(false);
        menu.WhatsNewMenu = whatsNew.AddComponent<WhatsNewMenu>();
        menu.WhatsNewMenu.Screens = new[] { new GameObject("Screen") };
        menu.WhatsNewMenuButton = new GameObject("WhatsNewButton").AddComponent<UIButton>();
        go.SetActive(true);
        return menu;
    }
}
