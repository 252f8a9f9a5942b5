/*
 * Tests the start menu, the in-game new-game path, saving and battle loading, all against the
 * boot-scene managers loaded from the data files. Each test starts a fresh save folder with
 * TestHost.NewSave and boots the managers through Boot, which also records the name of each scene
 * loaded afterwards. The tests then drive the engine frame by frame. Persistence is checked by
 * calling TestHost.Restart and booting again on the same folder, so a value survives only if it
 * was stored before the restart.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.IAP;
using WelbeVel.UI;
using Xunit;

public class StartAndSaveTests
{
    /// <summary>
    /// Runs once through the in-game NewGame component and once through the start menu, and both
    /// paths must leave the same saved state.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NewGameOverASaveWarnsThenWipesProgressButKeepsPurchases(bool inGame)
    {
        TestHost.NewSave();
        // Seeds an existing save with progress, where 300 of the 1000 hard currency is marked as
        // purchased; the later assertion expects exactly those 300 to survive the wipe.
        SecurePlayerPrefs.SetInt("SaveGameExists", 1);
        SecurePlayerPrefs.SetInt("PurchasedCurrency", 300);
        SecurePlayerPrefs.SetInt("HardCurrency", 1000);
        SecurePlayerPrefs.SetInt("Level", 7);
        SecurePlayerPrefs.SetInt("Experience", 30);
        SecurePlayerPrefs.SetInt("CurrentStoryQuestIndex", 1);
        SecurePlayerPrefs.Save();
        // A new launch on the seeded folder, so the managers read these values as they would at
        // startup.
        TestHost.Restart();
        var scenes = Boot();
        // Rum added after boot is progress, and the wipe must bring its count back to 0.
        Singleton<Account>.Instance.AddInventoryItem(InventoryType.HubInventory, new InventoryItem(ItemType.Rum, 8));
        Engine.RunFrames(5);
        // The test purchasing module approves the next purchase, so the product is bought within
        // the following frames.
        StandardPurchasingModule.TestApproveNextPurchase();
        IAPManager.Instance.BuyProduct("ship_charlatans_lust");
        Engine.RunFrames(5);
        // Drops the scenes loaded so far, so the list holds only what the restart loads.
        scenes.Clear();
        if (inGame)
        {
            NewGame newGame = TestHost.Add<NewGame>();
            newGame.NewGameWarning = new GameObject("NewGameWarning");
            // Starts inactive, so the assertion shows that PressNewGame turned the warning on
            // rather than finding it already on.
            newGame.NewGameWarning.SetActive(false);
            newGame.NewGameButton = new GameObject("NewGameButton");
            newGame.PressNewGame();
            Assert.True(newGame.NewGameWarning.activeSelf);
            newGame.DoRestart();
        }
        else
        {
            StartMenu menu = NewStartMenu();
            // One step lets the menu run its start logic; with a save present, Continue must be
            // interactable.
            Engine.Step();
            Assert.True(menu.Continuebutton.interactable);
            menu.NewGameButton();
            Assert.True(menu.NewGameWarning.activeSelf);
            menu.DoRestart();
        }
        // The restart ends by loading Essentials, waited for with 120 as RunUntil's limit.
        Assert.True(Engine.RunUntil(() => scenes.Contains("Essentials"), 120));
        Engine.RunFrames(10);

        // A second launch on the same folder reads back what the wipe left behind.
        TestHost.Restart();
        Boot();
        Account account = Singleton<Account>.Instance;
        Assert.Equal(300, account.HardCurrencyProperty.Property);
        Assert.Equal(0, account.Level);
        Assert.Equal(0, account.Experience);
        Assert.Equal(0, account.CurrentStoryQuestIndex);
        Assert.Equal(0, account.GetItemCount(InventoryType.HubInventory, ItemType.Rum));
        Assert.True(IAPManager.Instance.GetProduct("ship_charlatans_lust").IsPurchased);
        Assert.True(ShipStats.LoadStats("Charlatans_Lust").Unlocked);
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
        // The first scene loaded after Continue is the hub, in either of its two variants.
        Assert.Contains(scenes[0], new[] { "Hub", "Hub_Halloween" });
    }

    [Fact]
    public void ProgressIsSavedOnPauseAndLoadedOnTheNextStart()
    {
        TestHost.NewSave();
        Boot();
        Account account = Singleton<Account>.Instance;
        account.CurrentShipId.Property = "HMS_Draver";
        // Setting the property alone stores nothing yet; the pref still gives its default, and
        // only the pause below has to write it.
        Assert.Equal("El_Gigante", SecurePlayerPrefs.GetString("CurrentShipId", "El_Gigante"));
        // A cloud load with no signed-in player reports once and keeps the session's cloud values.
        int loads = 0;
        WelbeVel.Cloud.CloudDatabase.OnDataLoaded += () => loads++;
        WelbeVel.Cloud.CloudDatabase.SetInt("Probe", 5);
        WelbeVel.Cloud.CloudDatabase.Load();
        Assert.Equal(1, loads);
        Assert.Equal(5, WelbeVel.Cloud.CloudDatabase.GetInt("Probe", 0));
        // Without a signed-in load the cloud save is refused, and its caller hears so.
        bool? saved = null;
        WelbeVel.Cloud.CloudDatabase.Save(s => saved = s);
        Assert.False(saved);
        // The pause is the only save step before the restart, so the restored ship id shows that
        // pausing stored it.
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
        // The battle needs an enemy, taken here from the first story quest entry.
        PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(Singleton<Database>.Instance.StoryQuestline.StoryQuestLineProperties[0]);
        Singleton<LoadInScenes>.Instance.LoadGameplay();
        Engine.Step();
        GameObject overlay = Singleton<WelbeVel.LoadingScreen.LoadingScreen>.Instance.OverLay;
        Assert.True(overlay.activeSelf);
        Assert.True(Engine.RunUntil(() => !overlay.activeSelf, 120));
        // The exact scenes and their order, with the battlemap as the active scene once the
        // overlay hides.
        Assert.Equal(new[] { "Battlemap_Coastline", "Essentials", "VictoryAnimation", "DefeatAnimation", "MissionStory1" }, scenes);
        Assert.Equal("Battlemap_Coastline", SceneManager.GetActiveScene().name);
    }

    // The persistent managers of the Boot scene, as the data files hold them; returns the scenes loaded from now on.
    private static List<string> Boot()
    {
        TestHost.Boot("Database", "CloudDatabase", "Account", "RemoteConfig", "IAPManager", "LoadingScreen", "LoadInScenes");
        var scenes = new List<string>();
        // Only loads after this subscription are recorded; the managers' own instantiation adds
        // nothing.
        SceneManager.sceneLoaded += (s, m) => scenes.Add(s.name);
        return scenes;
    }

    private static StartMenu NewStartMenu()
    {
        var go = new GameObject("StartMenu");
        // Kept inactive while every reference the menu uses is assigned, so its activation
        // callbacks find none unset.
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
        // Inactive, so the WhatsNew menu stays hidden until the start menu shows it, with one
        // screen to show.
        whatsNew.SetActive(false);
        menu.WhatsNewMenu = whatsNew.AddComponent<WhatsNewMenu>();
        menu.WhatsNewMenu.Screens = new[] { new GameObject("Screen") };
        menu.WhatsNewMenuButton = new GameObject("WhatsNewButton").AddComponent<UIButton>();
        go.SetActive(true);
        return menu;
    }
}
