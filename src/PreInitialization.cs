/*
 * Coordinates startup by waiting on several independent events and acting once the needed ones
 * have all arrived. Saved preferences load once both the advertising identifier and the Google
 * Play Games sign-in result are in, whichever comes last. The scene load starts once the storage
 * permission is granted and cloud data has loaded, again in either order. Boolean flags record
 * which events have happened so that each handler can check the others.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using WelbeVel;
using WelbeVel.Cloud;
using WelbeVel.Analytics;
using WelbeVel.SocialPlatforms;
using WelbeVel.Common.Utility;

using UnityEngine.Events;
using Firebase;
using Firebase.Analytics;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class PreInitialization : MonoBehaviour
{
    public string NextScene;
    /// <summary>
    /// StartLoadScene loads this build index.
    /// </summary>
    public const int DEFAULT_SCENE_INDEX = 1;
    public GameObject PermissionRequest;

    //Transition times
    public float logoTime;

    //Loading bar
    public Slider slider;

    private float loadCounter;
    private AsyncOperation async;


    public bool InitializeSocialPlatforms = false;
    public UnityEvent onAuthenticate;

    private bool permissionsHandled;
    private bool cloudDataLoaded;
    private bool subscribed;
    private bool adIDLoaded;

    private bool loginCompleted;

    private bool loginPrompted = true;

    private void Awake()
    {
        // If permission is already granted, HasPermission only records it here, because
        // cloudDataLoaded is still false.
        HandlePermissions();

        Application.targetFrameRate = 30;
        SecurePlayerPrefs.Init();
    }
    private void Start()
    {
        Time.timeScale = 1f;
        CloudDatabase.OnDataLoaded += OnCloudDataLoaded;

        // An empty identifier means it is not ready yet, so this subscribes and records the
        // subscription for OnAdIdLoaded to undo.
        if (string.IsNullOrEmpty(vg_interstitial.UniqueIdentifier))
        {
            subscribed = true;
            vg_interstitial.OnUniqueIdentifierSet += OnAdIdLoaded;
            Debug.Log("Waiting for interstitial ID");
        }
        else
        {
            Debug.Log("Has interstitial ID");
            OnAdIdLoaded();
        }

        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();

        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.Activate();

        // A stored 1, or no stored value, keeps the cloud-saving warning active for a failed
        // sign-in.
        loginPrompted = PlayerPrefs.GetInt("PromptGoogleLogin", 1) == 1;

        SocialManager.SignIn(true, OnSignIn);
    }

    private void OnDestroy()
    {
        // Removes this handler from the static event so it is not called on a destroyed object.
        CloudDatabase.OnDataLoaded -= OnCloudDataLoaded;
    }

    private void OnAdIdLoaded()
    {
        // Only unsubscribes if Start subscribed; when Start calls this directly, there is nothing
        // to remove.
        if (subscribed) vg_interstitial.OnUniqueIdentifierSet -= OnAdIdLoaded;

        adIDLoaded = true;

        Debug.Log("Interstitial ID loaded and google login completed: " + loginCompleted);

        // If sign-in has already reported, this is the second of the two events, so preferences
        // load now.
        if (loginCompleted)
        {
            Debug.Log("SecurePlayerPrefs Load called from AdIdLoaded");
            SecurePlayerPrefs.Load(false);
        }
    }

    private void OnSignIn(bool state)
    {
        Debug.Log("Initialization login state: " + state);

        // Preferences load here only if the ad ID arrived first; otherwise loginCompleted tells
        // OnAdIdLoaded to load them. The success flag does not affect this.
        if (adIDLoaded)
        {
            Debug.Log("SecurePlayerPrefs Load called from OnSignIn");

            SecurePlayerPrefs.Load(false);
        }
        else
        {
            loginCompleted = true;
        }

        if (!state && loginPrompted)
        {
            if (CloudDatabase.Instance != null && CloudDatabase.Instance.CloudSavingDisabledWarning != null)
            {
                CloudDatabase.Instance.CloudSavingDisabledWarning.SetActive(true);
            }
            else
            {
                Debug.LogError("CloudDatabase instance is null");
            }
        }
    }

    private void OnCloudDataLoaded()
    {
        Debug.Log("Cloud data loaded and permission handled: " + permissionsHandled);

        // Starts the load only on the first data event and only if permission was already granted;
        // otherwise HasPermission starts it.
        if (!cloudDataLoaded && permissionsHandled)
        {
            StartLoadScene();
        }

        cloudDataLoaded = true;
    }

    private void HandlePermissions()
    {
        bool permission = PermissionManager.Instance.CheckPermission("android.permission.WRITE_EXTERNAL_STORAGE");

        Debug.Log("Permission check is: " + permission);

        if (!permission)
        {
            PermissionRequest.SetActive(true);
        }
        else
        {
            HasPermission(true);
        }
    }

    public void RequestPermission()
    {
        PermissionManager.Instance.RequestPermission("android.permission.WRITE_EXTERNAL_STORAGE", HasPermission);
    }

    private void HasPermission(bool permissionState)
    {
        if (permissionState)
        {
            PermissionRequest.SetActive(false);
            permissionsHandled = true;
            // Whichever of permission and cloud data arrives second starts the scene load.
            if (cloudDataLoaded)
            {
                StartLoadScene();
            }
            Debug.Log("Permission handled and cloud data loaded: " + cloudDataLoaded);
        }
    }

    void InitializeFirebase()
    {
        FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
        FirebaseAnalytics.SetUserProperty(FirebaseAnalytics.UserPropertySignUpMethod, "Google");
        FirebaseAnalytics.SetUserId(vg_interstitial.UniqueIdentifier);
    }

    private void StartLoadScene()
    {
        async = SceneManager.LoadSceneAsync(DEFAULT_SCENE_INDEX);
        async.allowSceneActivation = false;

        StartCoroutine(LoadSceneByIndex());
    }

    private IEnumerator LoadSceneByIndex()
    {
        // With activation held, the operation stays not done, so this updates the bar once, waits
        // one frame, then allows activation; for example, progress 0.9 shows 0.96.
        if (!async.isDone)
        {
            //Output the current progress
            float progress = 0.6f + async.progress * 0.4f;

            if (slider != null) slider.value = progress;

            yield return null;
        }

        Begin_StartScene();
    }

    private void Begin_StartScene()
    {
        //Output the current progress
        if (slider != null) slider.value = 1;

        async.allowSceneActivation = true;
    }

    public enum State
    {
        ShowLogo,
        LoadScene,
        StartScene
    }
}
