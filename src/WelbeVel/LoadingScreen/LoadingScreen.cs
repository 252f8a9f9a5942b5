using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WelbeVel.IAP;


namespace WelbeVel.LoadingScreen
{
	/// <summary>
	/// Loads scenes behind an overlay and holds scene activation until an interstitial ad closes or
	/// is skipped.
	/// </summary>
	public class LoadingScreen : Singleton<LoadingScreen>
	{
		[Header("Canvas overlay to show when loading")]
		public GameObject OverLay;
		public GameObject BlackOverLay;

		[Header("Test Environment")]
		public GameObject TestCanvas;
		public Text TestText;

		[Header("Shows the ad when scene is loaded")]
		public bool EnableAd = true;

		public bool PreloadAfterSceneLoad;

		public UnityEvent OnAdClosedEvent;
		public UnityEvent OnSafetyCloseEvent;

		[Header("Amount of seconds before showing the scene")]
		public float SceneDelay;

		bool isVirtuallyDone;

		// Fake load
		float FakeLoad;
		bool isFakeLoading;
		Action<string> fakeLoadCallbacks;

		[Header("Loading bar")]
		public Image loadingBar;
		private AsyncOperation async;

		protected override void Ini()
		{
			if (IAPManager.Instance.TestMode)
			{
				int test = IAPManager.Instance.TestVersion;

				if (test > 0)
				{
					TestCanvas.SetActive(true);
					TestText.text = "TestVersion: " + test;
				}
			}
		}

		/// <summary>
		/// Reports 0 when no load is running.
		/// </summary>
		public float Progress
		{
			get
			{
				return async == null ? 0 : async.progress;
			}
		}

		public void ShowLoadingScreen()
		{
			OverLay.SetActive(true);
		}

		public void HideLoadingScreen()
		{
			OverLay.SetActive(false);

			if (AAdsHandler.Instance != null)
			{
				AAdsHandler.Instance.HideBannerAd();
			}
		}

		public void Load(string levelName)
		{
			// A load already in progress makes new Load calls return without effect.
			if (async != null && !async.isDone)
			{
				return;
			}

			isVirtuallyDone = false;

			RegisterForAdCloseEvent();

			OverLay.SetActive(true);

			StartCoroutine(LoadScene(levelName));
		}

		public void Load(int index)
		{
			if (async != null && !async.isDone)
			{
				return;
			}

			isVirtuallyDone = false;

			RegisterForAdCloseEvent();

			OverLay.SetActive(true);

			StartCoroutine(LoadSceneByIndex(index));
		}

		IEnumerator LoadSceneByIndex(int index)
		{
			async = SceneManager.LoadSceneAsync(index);
			// With activation held, Unity stops progress at 0.9 until allowSceneActivation is set
			// to true.
			async.allowSceneActivation = false;

			yield return async;
		}

		IEnumerator LoadScene(string levelName)
		{
			async = SceneManager.LoadSceneAsync(levelName);
			async.allowSceneActivation = false;

			yield return async;
		}

		/// <summary>
		/// Realtime of the last ad, compared against a 180-second cooldown.
		/// </summary>
		private float lastAd;

		void OnAdFailClosed(string arg)
		{
			Debug.Log(this + " - OnAdFailClosed");
			Invoke("ShowScene", SceneDelay);
		}

		void OnAdClosed(string arg)
		{
			Debug.Log(this + " - OnAdClosed");
			Invoke("ShowScene", SceneDelay);
		}

		void ShowScene()
		{
			Debug.Log("Showing Next Scene");

			// Lets the held scene finish loading. After that, Update sees isDone and closes the
			// overlay.
			async.allowSceneActivation = true;

			RegisterForAdCloseEvent();
			SafetyClose();
		}

		public void SetAdCooldown()
		{	
			lastAd = Time.realtimeSinceStartup;
		}

		void ShowAdInvoked()
		{
			// For example, an ad at 100 s blocks further ads until realtime passes 280 s.
			if (lastAd + 180 < Time.realtimeSinceStartup)
			{
				if (AAdsHandler.Instance != null)
				{
					AAdsHandler.Instance.ShowInterstitialAd();
				}
				else
				{
					// Without an ad handler the overlay is closed anyway after 0.1 unscaled
					// seconds.
					UnscaledInvoke("SafetyClose", 0.1f);
				}

				SetAdCooldown();
			}
			else
			{
				if (async != null)
				{
					UnscaledInvoke("ShowScene", SceneDelay);
				}
				else
				{
					UnscaledInvoke("SafetyClose", 0.1f);
				}
			}
		}
		
		void Update()
		{
			if (isFakeLoading)
			{
				// Adds between 0 and 20 each frame, so reaching 100 takes at least 5 frames.
				FakeLoad += UnityEngine.Random.value * 20f;

				if (FakeLoad >= 100f)
				{
					Debug.Log("Show black overlay!");

					// Fake loading is done
					isFakeLoading = false;

					// Show the black overlay so you will always see black instead of a white screen
					BlackOverLay.SetActive(true);

					UnscaledInvoke("ShowAdInvoked", .2f);
				}
			}
			else
			{
				// Call the progress bar for calculating the bar
				if (async != null)
				{
					loadingBar.fillAmount = async.progress;
				}

				// Is our scene done loading?
				if (!isVirtuallyDone && async != null && async.progress >= 0.9f)
				{
					// Dit it was actually completly loaded it says 1, at 0.9 is virtually atleast
					// if we want to check "async.allowSceneActivation" is checked at the load time the unity flags this at 1f
					// we want at 0.9f so we use our own flag which is checked inside edit only

					if (EnableAd && AAdsHandler.Instance != null)
					{
						Debug.Log("Show black overlay!");
						// Show the black overlay so you will always see black instead of a white screen
						BlackOverLay.SetActive(true);
						ShowAdInvoked();
					}
					else
					{
						// Show the scene!
						ShowScene();

					} 

					isVirtuallyDone = true;
				}

				// If the screen is done completly we can close the loading screen overlay
				if (async != null && async.isDone)
				{

					// The close is delayed so the new scene has a moment to appear under the
					// overlay.
					Invoke("SafetyClose", .4f);

					if (PreloadAfterSceneLoad && AAdsHandler.Instance != null)
					{
						AAdsHandler.Instance.PreloadInterstitialAd();
					}

					// Clear the old "load screen"
					async = null;
				}
			}
		}


		/// <summary>
		/// Shows the overlay with a fake progress run, or goes straight to an ad when forceAd is
		/// set and a handler exists. cb is subscribed to both ad hide and ad failure.
		/// </summary>
		public void LoadFake(Action<string> cb, bool forceAd = false)
		{
			FakeLoad = 0;

			if (AAdsHandler.Instance != null)
			{
				// Drops what an earlier fake load left subscribed when its ad was skipped.
				ClearFakeLoadEvents();

				if (cb != null)
				{
					AAdsHandler.Instance.OnInterstitialAdHide += cb;
					AAdsHandler.Instance.OnInterstitialAdShowFailed += cb;
					fakeLoadCallbacks += cb;
				}

				AAdsHandler.Instance.OnInterstitialAdHide += OnFakeLoadClose;
				AAdsHandler.Instance.OnInterstitialAdShowFailed += OnFakeLoadClose;
			}

			OverLay.SetActive(true);

			if (forceAd)
			{
				if (AAdsHandler.Instance != null)
				{
					ShowAdInvoked();
				}
				else
				{
					isFakeLoading = true;
				}
			}
			else
			{
				isFakeLoading = true;
			}
		}

		void OnFakeLoadAndFailed()
		{
			Debug.Log("FAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAIL");
			UnscaledInvoke("SafetyClose", SceneDelay);
			ClearAdCloseEvents();

			isFakeLoading = false;

			if (OnAdClosedEvent != null)
			{
				OnAdClosedEvent.Invoke();
			}
		}

		void OnFakeLoadClose(string arg)
		{
			ClearFakeLoadEvents();
			isFakeLoading = false;

			if (OnAdClosedEvent != null)
			{
				OnAdClosedEvent.Invoke();
			}

			UnscaledInvoke("SafetyClose", .1f);
		}

		/// <summary>
		/// Resets the overlays, timeScale and the ad callbacks. It only sets state, so repeated
		/// calls give the same result.
		/// </summary>
		public void SafetyClose()
		{
			Debug.Log("SafetyClose");
			OverLay.SetActive(false);
			BlackOverLay.SetActive(false);
			// Resets timeScale to 1, so anything paused during the load resumes.
			Time.timeScale = 1f;
			HideLoadingScreen();
			ClearAdCloseEvents();
			if (OnSafetyCloseEvent != null)
			{
				OnSafetyCloseEvent.Invoke();
			}
		}

		/// <summary>
		/// Invokes a method after n seconds based on Realtimesincestartup
		/// </summary>
		/// <param name="functionName">Function name.</param>
		/// <param name="delay">Delay.</param>
		public void UnscaledInvoke(string functionName, float delay)
		{
			StartCoroutine(InvokeRealTimeHelper(functionName, delay));
		}

		/// <summary>
		/// Uses unscaled delta time, so the delay still runs while timeScale is 0.
		/// </summary>
		IEnumerator InvokeRealTimeHelper(string functionName, float delay)
		{
			float timeElapsed = 0;
			while (timeElapsed < delay)
			{
				timeElapsed += Time.unscaledDeltaTime;
				yield return null;
			}
			// SendMessage needs a method with this name on the same GameObject.
			SendMessage(functionName);
		}

		#region Events
		void RegisterForAdCloseEvent()
		{
			if (AAdsHandler.Instance != null)
			{
				AAdsHandler.Instance.OnInterstitialAdHide += OnAdClosed;
				AAdsHandler.Instance.OnInterstitialAdShowFailed += OnAdFailClosed;
			}
		}

		private void ClearFakeLoadEvents()
		{
			if (AAdsHandler.Instance == null)
			{
				return;
			}

			if (fakeLoadCallbacks != null)
			{
				foreach (Delegate d in fakeLoadCallbacks.GetInvocationList())
				{
					AAdsHandler.Instance.OnInterstitialAdHide -= (Action<string>)d;
					AAdsHandler.Instance.OnInterstitialAdShowFailed -= (Action<string>)d;
				}
			}

			fakeLoadCallbacks = null;
			AAdsHandler.Instance.OnInterstitialAdHide -= OnFakeLoadClose;
			AAdsHandler.Instance.OnInterstitialAdShowFailed -= OnFakeLoadClose;
		}

		void ClearAdCloseEvents()
		{
			if (AAdsHandler.Instance != null)
			{
				AAdsHandler.Instance.OnInterstitialAdHide -= OnAdClosed;
				AAdsHandler.Instance.OnInterstitialAdShowFailed -= OnAdFailClosed;
			}
		}
		#endregion
	}
}
