/*
 * Runs a splash-then-load startup screen through a StateMachine that finds its Update_ShowLogo,
 * Begin_LoadScene and Begin_StartScene methods by name. Start enters ShowLogo, which fills the bar
 * to 0.6 over logoTime. LoadScene then starts the Firebase dependency check and an async scene
 * load that is held back from activating. Once progress reaches 0.85 the coroutine switches to
 * StartScene, which fills the bar and lets the scene activate. The permission and sign-in methods
 * sit outside this state flow.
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

public class Initialization : MonoBehaviour
{
    public string NextScene;
    public GameObject PermissionRequest;

    //Transition times
    public float logoTime;

    //Loading bar
    public Slider slider;

    protected float loadCounter;
    protected AsyncOperation async;


    public bool InitializeSocialPlatforms = false;
    public UnityEvent onAuthenticate;

    /// <summary>
    /// Created in Awake so it exists before Start sets the first state; Update forwards each frame
    /// to the current state's Update_ method.
    /// </summary>
    protected StateMachine<State> state = null;

    protected bool permissionsHandled;

    protected bool loginPrompted = true;

    protected virtual void Awake()
    {
        state = new StateMachine<State>(this);
    }

    protected virtual void Update()
    {
        state.Update();
    }

    protected virtual void Start()
    {
        // The logo timer uses Time.deltaTime, which is scaled by timeScale, so this makes it
        // advance at normal speed.
        Time.timeScale = 1f;

        state.SetState(State.ShowLogo);

        AnalyticsManager.CreateScreen("Game Started Up");
    }

    protected virtual void Update_ShowLogo()
    {
        loadCounter += Time.deltaTime;

        if (slider != null)
        {
            // The logo phase fills the first 60% of the bar; for example, logoTime 2 and
            // loadCounter 1 give 0.3.
            slider.value = (loadCounter / logoTime) * 0.6f;
        }

        if (loadCounter > logoTime)
        {
            state.SetState(State.LoadScene);
        }
    }

    protected virtual void Begin_LoadScene()
    {
        // Scene loading below does not wait for this check, and analytics is set up only if the
        // dependencies are available.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            var dependencyStatus = task.Result;
            if (dependencyStatus == DependencyStatus.Available)
            {
                InitializeFirebase();
            }
            else
            {
                Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
            }
        });

        StartCoroutine(LoadSceneByIndex());
    }

    public virtual void HandlePermissions()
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

    public virtual void RequestPermission()
    {
        PermissionManager.Instance.RequestPermission("android.permission.WRITE_EXTERNAL_STORAGE", HasPermission);
    }

    /// <summary>
    /// Only a granted permission changes anything; a denial leaves the request panel showing. If
    /// the machine is already in ShowLogo, this SetState call does nothing.
    /// </summary>
    protected virtual void HasPermission(bool permissionState)
    {
        if (permissionState)
        {
            state.SetState(State.ShowLogo);

            PermissionRequest.SetActive(false);
            permissionsHandled = true;
        }
    }

    protected virtual void InitializeFirebase()
    {
        FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
        FirebaseAnalytics.SetUserProperty(FirebaseAnalytics.UserPropertySignUpMethod, "Google");
        FirebaseAnalytics.SetUserId(vg_interstitial.UniqueIdentifier);
    }

    protected virtual void OnSignIn(bool state)
    {
        Debug.Log("Initialization login state: " + state);

        // A successful sign-in loads saved preferences; a failed one shows the cloud-saving
        // warning only while loginPrompted is true.
        if (state)
        {
            SecurePlayerPrefs.Load(false);
        }
        else if (loginPrompted)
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

    
    /// <summary>
    /// Started from Begin_LoadScene. Load progress fills the last 40% of the bar; for example,
    /// progress 0.5 gives 0.6 + 0.2 = 0.8.
    /// </summary>
    protected virtual IEnumerator LoadSceneByIndex()
    {
        async = SceneManager.LoadSceneAsync(NextScene);

        LoadInScenes.Instance.LoadGameplay();

        // Holding activation keeps the new scene from taking over until Begin_StartScene releases
        // it.
        async.allowSceneActivation = false;

        while (async.progress < 0.85f) //unity's progress stops at 0.9 while scene activation is not allowed
        {
            //Output the current progress
            float progress = 0.6f + async.progress * 0.4f;

            if (slider != null) slider.value = progress;

            yield return null;
        }

        state.SetState(State.StartScene);
    }

    protected virtual void Begin_StartScene()
    {
        //Output the current progress
        if (slider != null) slider.value = 1;

        async.allowSceneActivation = true;
    }

    /// <summary>
    /// StateMachine looks up handlers by each value's integer, so these must stay 0, 1 and 2 in
    /// this order.
    /// </summary>
    public enum State
    {
        ShowLogo,
        LoadScene,
        StartScene
    }
}
