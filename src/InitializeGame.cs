/*
 * Runs the startup scene. Awake sets up the ad flag, the start-up counter and cloud loading. The
 * overridden LoadSceneByIndex coroutine shows the loading screen and hands off through the remote
 * setting keyed houseads. Both callbacks given to that setting lead to LoadGameAfterHouseAd,
 * either directly or after an interstitial closes; it then sets save and ad state and picks the
 * next scene. LoadData keeps a warning object visible until cloud data has finished loading, and
 * runs again whenever either data source reports a load.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Cloud;
using WelbeVel.IAP;
using WelbeVel.LoadingScreen;
using WelbeVel.Quests;
using WelbeVel.RemoteConfig;

public class InitializeGame : Initialization
{
    public GameObject NoCloudDataWarning;
    protected RemoteConfigObject HouseAdsSettings;

    protected override void Awake()
    {
        base.Awake();
        Singleton<LoadInScenes>.Instance.ShowAdvertisement = false;
        SecurePlayerPrefs.OnDataLoaded += LoadData;
        CloudDatabase.OnDataLoaded += LoadData;
        LoadData();
        // When the counter is still 0 and the account is level 5 or more, it jumps straight to 3.
        // Otherwise it rises by one, so a fresh level-1 start stores 1.
        var startUpCounter = PlayerPrefs.GetInt("StartUpCounter", 0);
        if(startUpCounter == 0 && Singleton<Account>.Instance.Level >= 5)
        {
            PlayerPrefs.SetInt("StartUpCounter", 3);
        }
        else
        {
            PlayerPrefs.SetInt("StartUpCounter", startUpCounter + 1);
        }
        var result = Singleton<CloudDatabase>.Instance.LoadComplete;
        if(!result)
            CloudDatabase.Load(false);
        if(NoCloudDataWarning != null)
        {
            NoCloudDataWarning.SetActive(!result);
        }
    }

    protected virtual void LoadData()
    {
        if(NoCloudDataWarning != null)
        {
            NoCloudDataWarning.SetActive(!Singleton<CloudDatabase>.Instance.LoadComplete);
        }
    }

    protected virtual void OnDestroy()
    {
        if(vg_interstitial.instance != null)
        {
            vg_interstitial.instance.OnClose -= LoadGameAfterHouseAd;
        }
        SecurePlayerPrefs.OnDataLoaded -= LoadData;
        CloudDatabase.OnDataLoaded -= LoadData;
    }

    private void FixShowAd()
    {
        // Once CanShowAd is 0 it stays 0. It is cleared when the PurchasedCurrency total is above
        // zero or when any product reports being purchased.
        if(SecurePlayerPrefs.GetInt("CanShowAd", 1) == 0) return;
        if(SecurePlayerPrefs.GetInt("PurchasedCurrency", 0) > 0)
        {
            SecurePlayerPrefs.SetInt("CanShowAd", 0);
            return;
        }

        var products = Singleton<IAPManager>.Instance.GetAllProducts();
        for(int i = 0; i < products.Length; i++)
        {
            if(products[i].IsPurchased)
            {
                SecurePlayerPrefs.SetInt("CanShowAd", 0);
                break;
            }
        }
    }

    private void LoadGameAfterHouseAd()
    {
        Singleton<LoadInScenes>.Instance.ShowAdvertisement = false;
        SecurePlayerPrefs.SetInt("SaveGameExists", 1);
        Singleton<WelbeVel.LoadingScreen.LoadingScreen>.Instance.SetAdCooldown();
        FixShowAd();
        QuestManager.CheckStoryQuest();
        // Only the first story quest goes straight to gameplay, with an enemy built from the
        // questline entry at the account's current quest index.
        if(QuestManager.StoryQuest != null && QuestManager.StoryQuest.StoryQuestID == StoryQuestID.StoryQuest1)
        {
            var curQuest = Singleton<Database>.Instance.StoryQuestline.StoryQuestLineProperties[Singleton<Account>.Instance.CurrentStoryQuestIndex];
            PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(curQuest);
            PlayerData.CurrentEnemy.StoryQuestEnemy = true;
            Singleton<LoadInScenes>.Instance.LoadGameplay();
        }
        else
        {
            Singleton<LoadInScenes>.Instance.LoadMissionMap();
        }
    }

    private void LoadGame(object value = null)
    {
        if(vg_interstitial.instance != null)
        {
            // Subscribing before showing lets loading continue when the ad closes; OnDestroy
            // removes this handler again.
            vg_interstitial.instance.OnClose += LoadGameAfterHouseAd;
            vg_interstitial.instance.ShowInterstitial();
        }
        else
        {
            LoadGameAfterHouseAd();
        }
    }

    protected override System.Collections.IEnumerator LoadSceneByIndex()
    {
        Singleton<WelbeVel.LoadingScreen.LoadingScreen>.Instance.ShowLoadingScreen();
        yield return null;
        yield return null;        
        HouseAdsSettings = new RemoteConfigObject();
        HouseAdsSettings.Key = "houseads";
        HouseAdsSettings.OnValidate(LoadGame, LoadGameAfterHouseAd);
    }
}
