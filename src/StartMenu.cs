/*
 * Drives the start menu: Continue is enabled only when a save flag is set, and badges and warnings
 * track unseen What's New screens and cloud loading. Continue goes through the Load coroutine and
 * a remote config check. New Game may ask for confirmation, and otherwise wipes any existing save
 * through DoRestart. Each path reaches LoadGameAfterHouseAd, which may wait for an interstitial to
 * close and then picks the scene.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.Analytics;
using WelbeVel.Cloud;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;
using WelbeVel.Notification;
using WelbeVel.Quests;
using WelbeVel.RemoteConfig;
using WelbeVel.UI;

/// <summary>
/// Handles continuing, starting and restarting a game from the start menu.
/// </summary>
public class StartMenu : MonoBehaviour
{
	public Button Continuebutton;
	public GameObject NewGameWarning;
	public GameObject WatchTutorial;
	public GameObject NoCloudDataWarning;

	private bool saveExists;
	private bool playTutorial;

	[HideInInspector]
	public int saveSlotIndex;

	public GameObject NewMessageNotification;
	public Text NewMessageAmount;
	public WhatsNewMenu WhatsNewMenu;
	public UIButton WhatsNewMenuButton;
	public Texture2D icon;

	private RemoteConfigObject HouseAdsSettings;

	private void Awake()
	{
		Singleton<LoadInScenes>.Instance.ShowAdvertisement = false;
		AnalyticsManager.CreateScreen("StartMenu");

		// LoadData is hooked to both data-loaded events and also run now, so the UI reflects data
		// already present and is refreshed when either source finishes.
		SecurePlayerPrefs.OnDataLoaded += LoadData;
		CloudDatabase.OnDataLoaded += LoadData;
		LoadData();

		// On the first start, an account already at level 5 or higher jumps the counter straight
		// to 3. Otherwise it counts up by one per visit, so a new low-level account goes from 0 to
		// 1.
		int startUpCounter = PlayerPrefs.GetInt("StartUpCounter", 0);
		if (startUpCounter == 0 && Singleton<Account>.Instance.Level >= 5)
		{
			PlayerPrefs.SetInt("StartUpCounter", 3);
		}
		else
		{
			PlayerPrefs.SetInt("StartUpCounter", startUpCounter + 1);
		}

		// A cloud load starts only when none has completed, and LoadData rechecks this warning
		// when CloudDatabase.OnDataLoaded fires.
		bool loadComplete = Singleton<CloudDatabase>.Instance.LoadComplete;
		if (!loadComplete)
		{
			CloudDatabase.Load(false);
		}
		NoCloudDataWarning.SetActive(!loadComplete);
	}

	private void LoadData()
	{
		saveExists = SecurePlayerPrefs.GetInt("SaveGameExists", 0) != 0;
		Continuebutton.interactable = saveExists;

		WhatsNewMenuButton.onClick.AddListener(OnWhatsNewClick);

		int seenUpdates = SecurePlayerPrefs.GetInt("NewUpdatesAmount", 0);
		// Counts screens not yet seen: 4 screens with 2 recorded gives a badge of 2. A zero or
		// negative result leaves the badge as it is rather than hiding it.
		int newUpdates = WhatsNewMenu.Screens.Length - seenUpdates;
		if (newUpdates > 0)
		{
			NewMessageNotification.SetActive(true);
			NewMessageAmount.text = newUpdates.ToString();
		}

		NoCloudDataWarning.SetActive(!Singleton<CloudDatabase>.Instance.LoadComplete);
	}

	private void OnWhatsNewClick()
	{
		NewMessageNotification.SetActive(false);
	}

	private void OnDestroy()
	{
		if (vg_interstitial.instance != null)
		{
			vg_interstitial.instance.OnClose -= LoadGameAfterHouseAd;
		}

		SecurePlayerPrefs.OnDataLoaded -= LoadData;
		CloudDatabase.OnDataLoaded -= LoadData;
	}

	public void ContinueButton()
	{
		Continue();
	}

	public void NewGameButton()
	{
		NewGame(saveExists);
	}

	public void Continue()
	{
		// Stopping by name first means repeated presses restart the coroutine instead of running
		// two loads at once.
		StopCoroutine("Load");
		StartCoroutine("Load");
	}

	public void NewGame(bool usedSaveSlot)
	{
		// Confirmation is asked only when a save exists and the caller reports using a save slot;
		// otherwise the tutorial path starts at once.
		if (saveExists && usedSaveSlot)
		{
			NewGameWarning.SetActive(true);
			return;
		}

		PlayTutorial();
	}

	public void NewGame(bool usedSaveSlot, int saveSlotNum)
	{
		saveSlotIndex = saveSlotNum;
		NewGame(usedSaveSlot);
	}

	public void PlayTutorial()
	{
		playTutorial = true;
		PlayGameAfterTutorialMessage();
	}

	public void DontPlayTutorial()
	{
		playTutorial = false;
		TutorialUI.SkipAllTutorials();
		PlayGameAfterTutorialMessage();
	}

	private void PlayGameAfterTutorialMessage()
	{
		if (saveExists)
		{
			DoRestart();
			return;
		}

		LoadGame(null);
	}

	public void DoRestart()
	{
		Singleton<WelbeVel.LoadingScreen.LoadingScreen>.Instance.ShowLoadingScreen();

		// The third argument and SetUpdate(true) make the 0.5 second delay ignore time scale,
		// giving the loading screen time to appear before the reset.
		DOVirtual.DelayedCall(0.5f, () =>
		{
			RestartGame();
			LoadGame(null);
		}, true).SetUpdate(true);
	}

	private IEnumerator Load()
	{
		Singleton<WelbeVel.LoadingScreen.LoadingScreen>.Instance.ShowLoadingScreen();
		yield return null;
		yield return null;

		HouseAdsSettings = new RemoteConfigObject();
		HouseAdsSettings.Key = "houseads";
		// Both LoadGame and LoadGameAfterHouseAd are handed to the remote config check, and either
		// one leads to LoadGameAfterHouseAd.
		HouseAdsSettings.OnValidate(LoadGame, LoadGameAfterHouseAd);
	}

	private void LoadGame(object value = null)
	{
		// When an interstitial exists, the scene load waits for its OnClose event, and OnDestroy
		// removes that handler.
		if (vg_interstitial.instance != null)
		{
			vg_interstitial.instance.OnClose += LoadGameAfterHouseAd;
			vg_interstitial.instance.ShowInterstitial();
			return;
		}

		LoadGameAfterHouseAd();
	}

	private void LoadGameAfterHouseAd()
	{
		Singleton<LoadInScenes>.Instance.ShowAdvertisement = false;
		SecurePlayerPrefs.SetInt("SaveGameExists", 1);
		Singleton<WelbeVel.LoadingScreen.LoadingScreen>.Instance.SetAdCooldown();
		FixShowAd();

		QuestManager.CheckStoryQuest();
		// While the first story quest is active, an enemy is built from the account's current
		// story quest entry and gameplay loads directly.
		if (QuestManager.StoryQuest != null && QuestManager.StoryQuest.StoryQuestID == StoryQuestID.StoryQuest1)
		{
			StoryQuestProperties properties = Singleton<Database>.Instance.StoryQuestline.StoryQuestLineProperties[Singleton<Account>.Instance.CurrentStoryQuestIndex];
			PlayerData.CurrentEnemy = new MissionMap.EnemyShipData(properties);
			PlayerData.CurrentEnemy.StoryQuestEnemy = true;
			Singleton<LoadInScenes>.Instance.LoadGameplay();
			return;
		}

		// LoadHub defaults to 1, so with no stored value the menu loads; any other value opens the
		// mission map.
		if (SecurePlayerPrefs.GetInt("LoadHub", 1) == 1)
		{
			Singleton<LoadInScenes>.Instance.LoadMenu();
		}
		else
		{
			Singleton<LoadInScenes>.Instance.LoadMissionMap();
		}
	}

	private void RestartGame()
	{
		ResetPlayerPrefs();
	}

	/// <summary>
	/// Clears all saved data while keeping purchased currency and products.
	/// </summary>
	public void ResetPlayerPrefs()
	{
		// Currency totals are captured before DeleteAll, which would otherwise erase them.
		int purchasedCurrency = SecurePlayerPrefs.GetInt("PurchasedCurrency", 0);
		int purchasedIAPCurrency = SecurePlayerPrefs.GetInt("PurchasedIAPCurrency", 0);

		IAPProduct[] products = Singleton<IAPManager>.Instance.GetAllProducts();
		bool[] purchased = new bool[products.Length];
		bool hasPurchased = false;

		PushNotification.RemoveAllLocalNotifications();
		SecurePlayerPrefs.DeleteAll();
		Singleton<Account>.Instance.Load();

		// Purchase flags are read after the wipe, then replayed through
		// OnProductPurchase to restore owned products.
		for (int i = 0; i < products.Length; i++)
		{
			purchased[i] = products[i].IsPurchased;
			if (products[i].IsPurchased)
			{
				hasPurchased = true;
			}
		}

		if (purchasedCurrency > 0 || purchasedIAPCurrency > 0)
		{
			hasPurchased = true;
		}

		for (int i = 0; i < products.Length; i++)
		{
			if (purchased[i])
			{
				products[i].OnProductPurchase();
			}
		}

		SecurePlayerPrefs.SetInt("PurchasedCurrency", purchasedCurrency);
		SecurePlayerPrefs.SetInt("HardCurrency", purchasedCurrency);
		// IAP currency never drops below 5, so a stored 2 becomes 5 while 12 stays 12.
		SecurePlayerPrefs.SetInt("PurchasedIAPCurrency", Mathf.Max(purchasedIAPCurrency, 5));
		SecurePlayerPrefs.SetInt("IAPCurrency", Mathf.Max(purchasedIAPCurrency, 5));
		// Ads are turned off when any product or currency purchase was found.
		SecurePlayerPrefs.SetInt("CanShowAd", hasPurchased ? 0 : 1);
		// Account is reloaded so it picks up the restored values rather than the wiped state
		// loaded earlier.
		Singleton<Account>.Instance.Load();

		QuestManager.Initialise();
	}

	private void FixShowAd()
	{
		// This only ever switches ads off: an existing 0 is kept, and a 1 becomes 0 once bought
		// currency or any purchased product is found.
		if (SecurePlayerPrefs.GetInt("CanShowAd", 1) == 0)
		{
			return;
		}

		if (SecurePlayerPrefs.GetInt("PurchasedCurrency", 0) > 0)
		{
			SecurePlayerPrefs.SetInt("CanShowAd", 0);
			return;
		}

		IAPProduct[] products = Singleton<IAPManager>.Instance.GetAllProducts();
		for (int i = 0; i < products.Length; i++)
		{
			if (products[i].IsPurchased)
			{
				SecurePlayerPrefs.SetInt("CanShowAd", 0);
				break;
			}
		}
	}
}
