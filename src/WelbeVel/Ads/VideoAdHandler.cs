/*
 * Static link between reward callbacks and the rewarded-video events of AAdsHandler.
 * ShowRewardVideo stores the callbacks in static fields, subscribes its handlers and asks for an
 * ad. The completion or failure handler runs the matching callback, clears all stored callbacks,
 * unsubscribes and preloads the next ad. Because each callback is a single static field, a newer
 * request replaces any callback still waiting.
 */
using I2.Loc;
using System;
using UnityEngine;
using WelbeVel.UI;

namespace WelbeVel.Ads
{
	public static class VideoAdHandler
	{

		private static Action callBack;
		private static Action failedCallback;
		private static Action startCallback;
		private static MessageMenu message;

		/// <summary>
		/// When no ad is ready, cb is not stored: the user sees a loading message and a preload is
		/// requested. The message box is kept so that a later completion can close it.
		/// </summary>
		public static void ShowRewardVideo (Action cb)
		{
			if (IsRewardedVideoAvailable ())
			{
				ShowRewardVideo (cb, null);
				return;
			}

			message = MenuManager.Instance.MessageBox (ScriptLocalization.Get ("SpecialReward/Load Reward"), ScriptLocalization.Get ("SpecialReward/Video reward"), MessageType.Okay, null, null);

			AAdsHandler.Instance.PreloadRewardedVideoAd ();
		}

		public static void ShowRewardVideo (Action onComplete, Action onFail, Action onStart = null)
		{
			callBack = onComplete;
			failedCallback = onFail;

			// Handlers are added on every call, and whichever result comes removes both.
			AAdsHandler.Instance.OnRewardedVideoAdResultComplete += OnVideoCompleted;
			AAdsHandler.Instance.OnRewardedVideoAdShowFailed += OnVideoFailed;

			if (!AAdsHandler.Instance.IsRewardedVideoAvailable ())
				AAdsHandler.Instance.PreloadRewardedVideoAd ();

			AAdsHandler.Instance.ShowRewardedVideoAds ();

			// The start handler is subscribed only when a start callback is given, and it removes
			// itself after the first show event.
			if (onStart != null)
			{
				startCallback = onStart;
				AAdsHandler.Instance.OnRewardedVideoAdShow += OnStartCallback;
			}
		}

		private static void OnStartCallback (string value)
		{
			if (startCallback != null)
				startCallback ();

			AAdsHandler.Instance.OnRewardedVideoAdShow -= OnStartCallback;
			startCallback = null;
		}

		private static void OnVideoCompleted (string name)
		{
			if (callBack != null)
				callBack ();

			callBack = null;
			failedCallback = null;
			startCallback = null;

			AAdsHandler.Instance.OnRewardedVideoAdResultComplete -= OnVideoCompleted;
			AAdsHandler.Instance.OnRewardedVideoAdShowFailed -= OnVideoFailed;
			AAdsHandler.Instance.OnRewardedVideoAdShow -= OnStartCallback;

			AAdsHandler.Instance.PreloadRewardedVideoAd ();

			LoadingScreen.LoadingScreen.Instance.SetAdCooldown ();

			// Closes the loading message opened by the one-argument ShowRewardVideo, if one is
			// open.
			if (message != null)
			{
				WelbeVel.UI.MenuManager.Instance.CloseMenu (message.MenuId);
				message = null;
			}
		}

		private static void OnVideoFailed (string name)
		{
			if (failedCallback != null)
				failedCallback ();

			callBack = null;
			failedCallback = null;
			startCallback = null;

			// Each localized string falls back to fixed English text when its key returns null or
			// an empty string.
			var msg = ScriptLocalization.Get ("Messages/Video Ad Error");
			if (string.IsNullOrEmpty (msg))
			{
				msg = "Failed to show a video ad";
			}

			var title = ScriptLocalization.Get ("Messages/Error Title");

			if (string.IsNullOrEmpty (title))
			{
				title = "Error";
			}

			AAdsHandler.Instance.OnRewardedVideoAdShowFailed -= OnVideoFailed;
			AAdsHandler.Instance.OnRewardedVideoAdResultComplete -= OnVideoCompleted;
			AAdsHandler.Instance.OnRewardedVideoAdShow -= OnStartCallback;

			AAdsHandler.Instance.PreloadRewardedVideoAd ();

			MenuManager.Instance.MessageBox (msg, title, MessageType.Okay, null, null);
		}

		public static bool IsRewardedVideoAvailable ()
		{
			return AAdsHandler.Instance != null && AAdsHandler.Instance.IsRewardedVideoAvailable ();
		}

		/// <summary>
		/// Reports interstitial availability, not rewarded video availability; returns false while
		/// no AAdsHandler instance exists.
		/// </summary>
		public static bool VideoAdavailable ()
		{
			if (AAdsHandler.Instance != null)
			{
				return AAdsHandler.Instance.IsInterstitialAvailable ();
			}
			else
			{
				return false;
			}
		}

	}
}
