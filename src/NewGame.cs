/*
 * Restarts the game's progress from a confirmation flow. PressNewGame shows a warning. DoRestart
 * shows the loading screen and, after a delay, wipes the secure prefs, restores purchase state and
 * premium currency, and loads gameplay. The new-game button is hidden whenever the "Essentials"
 * scene is already loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.LoadingScreen;
using WelbeVel.IAP;
using DG.Tweening;
using WelbeVel.Quests;
using WelbeVel.Serialize;
using WelbeVel.Notification;
using UnityEngine.SceneManagement;

public class NewGame : MonoBehaviour
{
    public GameObject NewGameWarning;
    public GameObject NewGameButton;

    void Start()
    {
        NewGameButton.SetActive(!SceneManager.GetSceneByName("Essentials").isLoaded);
    }

    public void PressNewGame()
    {
        NewGameWarning.SetActive(true);
    }

    public void DoRestart()
    {
        Singleton<LoadingScreen>.Instance.ShowLoadingScreen();
        // The true argument and SetUpdate(true) make the 0.5 s delay use unscaled time, so the
        // restart still fires when Time.timeScale is 0.
        DOVirtual.DelayedCall(0.5f, delegate ()
        {
            RestartGame();
            LoadGame();
        },true).SetUpdate(true);
    }

    void RestartGame()
    {
        ResetPlayerPrefs();
    }

    void LoadGame()
    {
        // Turns the ad off for this load and starts the ad cooldown before the ad flag is
        // re-derived.
        Singleton<LoadInScenes>.Instance.ShowAdvertisement = false;
        Singleton<LoadingScreen>.Instance.SetAdCooldown();
        FixShowAd();

        QuestManager.CheckStoryQuest();
        // For the first story quest, the enemy comes from the questline entry at the account's
        // current story index and is flagged as a story enemy. Both branches load gameplay.
        if (QuestManager.StoryQuest != null && QuestManager.StoryQuest.StoryQuestID == StoryQuestID.StoryQuest1)
        {
            var myStoryQuest = Singleton<Database>.Instance.StoryQuestline.StoryQuestLineProperties[Singleton<Account>.Instance.CurrentStoryQuestIndex];
            PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(myStoryQuest);
            PlayerData.CurrentEnemy.StoryQuestEnemy = true;

            Singleton<LoadInScenes>.Instance.LoadGameplay();
        }
        else
        {
            Singleton<LoadInScenes>.Instance.LoadGameplay();
        }
    }

    public void ResetPlayerPrefs()
    {
        // Read before DeleteAll so the premium balances can be written back afterwards.
        int curPremCurrency = SecurePlayerPrefs.GetInt("PurchasedCurrency", 0);
        int curPremIAPCurrency = SecurePlayerPrefs.GetInt("PurchasedIAPCurrency", 0);

        var iaps = Singleton<IAPManager>.Instance.GetAllProducts();
        bool[] hasBeenPurchased = new bool[iaps.Length];
        bool isPurchased = false;

        PushNotification.RemoveAllLocalNotifications();
        SecurePlayerPrefs.DeleteAll();
        Singleton<Account>.Instance.Load();

        // The purchase flags are read after the wipe and reload. Each product flagged here gets
        // OnProductPurchase replayed below.
        for (int i = 0; i < iaps.Length; i++)
        {
            hasBeenPurchased[i] = iaps[i].IsPurchased;
            if (iaps[i].IsPurchased)
            {
                isPurchased = true;
            }
        }
        // Any positive premium balance counts as a purchase for the ad flag.
        if (curPremCurrency > 0 || curPremIAPCurrency > 0)
        {
            isPurchased = true;
        }

        string xmlTreasureMaps = SecurePlayerPrefs.GetString("CollectedTreasureMaps", string.Empty);

        if (string.Empty != xmlTreasureMaps)
        {
            var tempTreasureIndex = SerializeToString.XmlDeserializeFromString<List<int>>(xmlTreasureMaps);
        }

        for (int i = 0; i < iaps.Length; i++)
        {
            if (hasBeenPurchased[i])
            {
                iaps[i].OnProductPurchase();
            }
        }

        // Purchased currency also becomes the hard currency. IAP currency has a floor of 5: a
        // saved 3 becomes 5, and a saved 8 stays 8.
        SecurePlayerPrefs.SetInt("PurchasedCurrency", curPremCurrency);
        SecurePlayerPrefs.SetInt("HardCurrency", curPremCurrency);
        SecurePlayerPrefs.SetInt("PurchasedIAPCurrency", Mathf.Max(curPremIAPCurrency, 5));
        SecurePlayerPrefs.SetInt("IAPCurrency", Mathf.Max(curPremIAPCurrency, 5));

        // Ads are disabled if anything was purchased. The account is reloaded so it picks up the
        // values just restored.
        SecurePlayerPrefs.SetInt("CanShowAd", isPurchased ? 0 : 1);
        Singleton<Account>.Instance.Load();

        QuestManager.Initialise();
    }

    /// <summary>
    /// Only ever clears the ad flag. A flag already at 0 stays 0, and it is set to 0 when purchased
    /// currency is positive or any product is purchased.
    /// </summary>
    void FixShowAd()
    {
        if (SecurePlayerPrefs.GetInt("CanShowAd", 1) == 0)
        {
            return;
        }

        if (SecurePlayerPrefs.GetInt("PurchasedCurrency", 0) > 0)
        {
            SecurePlayerPrefs.SetInt("CanShowAd", 0);
            return;
        }

        var iaps = Singleton<IAPManager>.Instance.GetAllProducts();
        for (int i = 0; i < iaps.Length; i++)
        {
            if (iaps[i].IsPurchased)
            {
                SecurePlayerPrefs.SetInt("CanShowAd", 0);
                break;
            }
        }
    }
}
