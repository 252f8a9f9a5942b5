/*
 * Shows treasure rewards by additively loading the TreasureRoom scene and passing queued rewards
 * to OpenTreasureAnimation. The static OpenTreasure overloads work through the Instance set in
 * Awake. They turn chest infos into rewards, queue them in _treasureRewards, and hook
 * OnTreasureSceneLoadingFinish to LoadingFinish before calling LoadScene. When loading finishes,
 * the other canvases, the main camera with its audio listener, and menu and escape handling are
 * disabled while the animation plays. They are restored when the scene unloads, and then the
 * collected completion callbacks run. Three of the four overloads refuse a new request while
 * rewards are still queued.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WelbeVel.UI;

namespace WelbeVel.MiniGames.Treasury
{

    public class TreasureSceneLoaderUI : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so the most recently awakened loader receives every static
        /// OpenTreasure call.
        /// </summary>
        public static TreasureSceneLoaderUI Instance;

        public GameObject Window;

        [Header("Events")]
        public UnityEvent StartLoading;
        public UnityEvent LoadingFinish;
        public UnityEvent UnLoadTreasureScene;

        protected AsyncOperation _sceneAsync;
        /// <summary>
        /// Multicast callback built up by OpenTreasure calls; invoked once after the animation,
        /// then cleared.
        /// </summary>
        protected Action _OnComplete;
        protected Camera _mainCamera;
        protected Canvas[] _canvas;
        /// <summary>
        /// Rewards waiting for the scene to finish loading; a non-empty list marks a pending
        /// request.
        /// </summary>
        protected List<TreasureReward> _treasureRewards = new List<TreasureReward>();

        /// <summary>
        /// Returns false with no instance or with a pending request. A null chest completes at once
        /// and returns true; any other chest is wrapped in a one-element array.
        /// </summary>
        public static bool OpenTreasure(TreasureInfo Treasures, Action onComplete = null)
        {
            if (Instance == null)
            {
                Debug.LogError("Treasure Scene Instance is null!");
                return false;
            }
            if (Instance._treasureRewards.Count != 0)
                return false;

            if (Treasures == null)
            {
                if (onComplete != null)
                    onComplete();
                return true;
            }

            OpenTreasure(new TreasureInfo[] { Treasures }, onComplete);
            return true;
        }

        public static bool OpenTreasure(TreasureInfo[] rewards, Action onComplete = null)
        {
            if (Instance == null)
            {
                // With no instance, each chest is still generated and opened through
                // GlobalTreasuryItems, but the results are neither queued nor shown, and the call
                // returns false.
                for (int k = 0; k < rewards.Length; k++)
                {
                    var chestInfo = rewards[k];
                    for (int i = 0; i < Mathf.Max(chestInfo.Amount, 1); i++)
                    {
                        TreasureReward newReward = new TreasureReward();
                        newReward.TreasureInfo = Singleton<Database>.Instance.GlobalTreasuryItems.GetNewFixed(chestInfo.Name, false);
                        newReward.Rewards = Singleton<Database>.Instance.GlobalTreasuryItems.OpenTreasure(newReward.TreasureInfo);
                    }
                }
                return false;
            }

            if (Instance._treasureRewards.Count != 0)
                return false;

            if (rewards == null || rewards.Length == 0)
            {
                if (onComplete != null)
                    onComplete();
                return true;
            }

            foreach (var chestInfo in rewards)
            {
                // An Amount below 1 still yields one chest: Amount 3 gives three rewards, while
                // Amount 0 or -2 gives one.
                for (int i = 0; i < Mathf.Max(chestInfo.Amount, 1); i++)
                {
                    TreasureReward newReward = new TreasureReward();
                    // Each iteration fetches a fresh chest by name and opens it at once, so the
                    // rewards are fixed before the scene loads.
                    newReward.TreasureInfo = Singleton<Database>.Instance.GlobalTreasuryItems.GetNewFixed(chestInfo.Name, false);
                    newReward.Rewards = Singleton<Database>.Instance.GlobalTreasuryItems.OpenTreasure(newReward.TreasureInfo);
                    Instance._treasureRewards.Add(newReward);
                }
            }

            if (onComplete != null)
                Instance._OnComplete += onComplete;

            // The listener removes itself when it runs, so each request fires it once.
            Instance.LoadingFinish.AddListener(Instance.OnTreasureSceneLoadingFinish);
            Instance.LoadScene();


            return true;
        }

        public static bool OpenTreasure(TreasureReward[] reward, Action onComplete = null)
        {
            if (Instance == null)
            {
                Debug.LogError("Treasure Scene Instance is null!");
                return false;
            }

            if (Instance._treasureRewards.Count != 0)
                return false;

            if (reward == null)
            {
                if (onComplete != null)
                    onComplete();
                return true;
            }

            // Rewards that are already built are queued as given, and no chest is opened here.
            Instance._treasureRewards.AddRange(reward);

            if (onComplete != null)
                Instance._OnComplete += onComplete;

            Instance.LoadingFinish.AddListener(Instance.OnTreasureSceneLoadingFinish);
            Instance.LoadScene();
            return true;
        }

        /// <summary>
        /// Unlike the other overloads, this one has no pending-request check and returns nothing.
        /// </summary>
        public static void OpenTreasure(TreasureReward reward, Action onComplete = null)
        {
            if (Instance == null)
            {
                Debug.LogError("Treasure Scene Instance is null!");
                return;
            }

            if (reward == null)
            {
                if (onComplete != null)
                    onComplete();
                return;
            }

            Instance._treasureRewards.Add(reward);

            if (onComplete != null)
                Instance._OnComplete += onComplete;

            Instance.LoadingFinish.AddListener(Instance.OnTreasureSceneLoadingFinish);
            Instance.LoadScene();
        }

        protected virtual void Awake()
        {
            Instance = this;
        }

        protected virtual void Start()
        {
            // Cached because Camera.main stops returning the camera once SetEnableSceneItems
            // disables it, so re-enabling needs this reference.
            _mainCamera = Camera.main;
        }

        protected virtual void SetEnableSceneItems(bool value)
        {
            // Canvases are searched again on each call. Those tagged TreasureCanvas are left alone
            // so the treasure room's UI stays visible and clickable.
            _canvas = FindObjectsOfType<Canvas>();
            if (_canvas != null)
            {
                foreach (Canvas canvase in _canvas)
                {
                    if (canvase != null && !canvase.gameObject.CompareTag("TreasureCanvas"))
                    {
                        canvase.enabled = value;
                        var raycaster = canvase.GetComponent<GraphicRaycaster>();
                        if (raycaster != null)
                            raycaster.enabled = value;
                    }
                }
            }
            if (_mainCamera != null)
            {
                // The main scene's camera and its AudioListener are switched together, so the main
                // scene neither renders nor listens while hidden.
                _mainCamera.enabled = value;
                var listener = _mainCamera.GetComponent<AudioListener>();
                if (listener != null)
                    listener.enabled = value;
            }
            if (MenuManager.Instance != null)
                MenuManager.Instance.enabled = value;
            Singleton<EscapeHandler>.Instance.enabled = value;
        }

        protected void LoadScene()
        {
            // If TreasureRoom is already loaded, LoadingFinish fires synchronously, and
            // OnTreasureSceneLoadingFinish runs before LoadScene returns.
            if (SceneManager.GetSceneByName("TreasureRoom").isLoaded)
            {
                if(LoadingFinish!=null) LoadingFinish.Invoke();
            }
            else
            {
                Window.SetActive(true);
                // An additive load keeps the current scene alive underneath; Window stays visible
                // until the coroutine sees the load complete.
                _sceneAsync = SceneManager.LoadSceneAsync("TreasureRoom", LoadSceneMode.Additive);
                StartCoroutine(SceneSceneLoading());
            }
        }

        protected void UnloadLoadScene()
        {
            // The unload is started but not awaited, so UnLoadTreasureScene fires before the scene
            // is actually gone.
            SceneManager.UnloadSceneAsync("TreasureRoom");
            if(UnLoadTreasureScene!=null)
                UnLoadTreasureScene.Invoke();
        }

        protected System.Collections.IEnumerator SceneSceneLoading()
        {
            if (StartLoading != null)
                StartLoading.Invoke();
            // Polls once per frame until the asynchronous load completes.
            while (!_sceneAsync.isDone)
                yield return null;
            if (LoadingFinish != null)
                LoadingFinish.Invoke();
            Window.SetActive(false);
        }

        protected void OnTreasureSceneLoadingFinish()
        {
            // Removed first because every request adds it again; otherwise later loads would call
            // it several times.
            LoadingFinish.RemoveListener(OnTreasureSceneLoadingFinish);
            SetEnableSceneItems(false);
            // The completion callback unloads the room, restores the scene and then runs the
            // callbacks. Clearing the queue right after this call is what lets OpenTreasure accept
            // new requests.
            OpenTreasureAnimation.PlayTreasureAnim(_treasureRewards, () =>
            {
                UnloadLoadScene();
                SetEnableSceneItems(true);
                if (_OnComplete != null)
                    _OnComplete();
                // Cleared after invoking so that a later request does not run these callbacks
                // again.
                _OnComplete = null;
            });
            _treasureRewards.Clear();
        }
    }
}
