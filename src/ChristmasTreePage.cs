/*
 * Runs a repeating free-gift timer. The last claim time is kept in secure prefs under SaveID, a
 * coroutine re-checks it every second to switch between the available and countdown groups, and
 * claiming the gift restarts it. Each reward video moves the stored claim time one hour earlier.
 * Videos are capped per rolling 24-hour window, whose start and count are saved next to the timer.
 * Subclasses change the save key and can override how availability is shown.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Ads;
using WelbeVel.Quests;
using WelbeVel.TimeTools;
using WelbeVel.UI;
using WelbeVel.Utility;

public class ChristmasTreePage : MonoBehaviour
{
	[Header("New Gift Rate (DD:HH:MM)")]
	[SerializeField]
	private Vector3 newGiftRate;

	[SerializeField]
	private Text CountdownTimerText;
	[SerializeField]
	private UIButton ClaimGiftButton;
	[SerializeField]
	private UIButton AdSkipTimerButton;
	[SerializeField]
	protected GameObject GiftAvailableGroup;
	[SerializeField]
	protected GameObject GiftNotAvailableGroup;

	[SerializeField]
	private ChestReward GiftReward;

	[SerializeField]
	private int maxAdsPerDay = 20;

	public static Action OnClaimChristmasReward;

	protected DateTime lastGiftTime;
	private double newGiftSeconds;
	private DateTime lastAdLimitDate;
	private int adCount;

	protected virtual string SaveID { get { return "ChristmasTreeLastResupplyTime"; } }

	protected virtual void Awake()
	{
		ClaimGiftButton.onClick.RemoveAllListeners();
		ClaimGiftButton.onClick.AddListener(OnClaimGiftButton);

		if (AdSkipTimerButton != null)
		{
			AdSkipTimerButton.onClick.RemoveAllListeners();
			AdSkipTimerButton.onClick.AddListener(OnAdSkipTimerButton);
		}

		// Converts newGiftRate to seconds: (1, 2, 30) gives 86400 + 7200 + 1800 = 95400 seconds
		// between gifts.
		newGiftSeconds = 0;
		// days
		newGiftSeconds += newGiftRate.x * 60 * 60 * 24;
		// hours
		newGiftSeconds += newGiftRate.y * 60 * 60;
		// minutes
		newGiftSeconds += newGiftRate.z * 60;

		lastGiftTime = LoadLastResupplyTime();
		SetGiftAvailable(CheckFreeGiftAvailable());

        LoadLastAdLimit();
    }

	private void OnEnable()
	{
		// Awake runs before OnEnable, so newGiftSeconds and lastGiftTime are ready before the
		// first tick a second later.
		StartCoroutine(updateResupply = UpdateResupply());

		// Re-checked on every enable, so a window that passed 24 hours while the page was hidden
		// restarts with a count of 0.
		if ((ProtectedTime.GetUTCTime() - lastAdLimitDate).TotalDays >= 1)
		{
			SetNewAdLimitDay();
		}
	}

	private void OnDisable()
	{
		if (updateResupply != null)
		{
			StopCoroutine(updateResupply);
		}
	}

	private WaitForSeconds updateRate = new WaitForSeconds(1f);

	private IEnumerator updateResupply;
	/// <summary>
	/// Each tick starts a fresh coroutine and stores it in updateResupply, so OnDisable stops the
	/// one that is still pending.
	/// </summary>
	private IEnumerator UpdateResupply()
	{
		yield return updateRate;
		SetGiftAvailable(CheckFreeGiftAvailable());
		StartCoroutine(updateResupply = UpdateResupply());
	}

	protected virtual void SetGiftAvailable(bool giftAvailable)
	{
		GiftAvailableGroup.SetActive(giftAvailable);
		GiftNotAvailableGroup.SetActive(!giftAvailable);
	}

	public bool CheckFreeGiftAvailable()
	{
		var currentDate = ProtectedTime.GetUTCTime();
		var timeDifference = currentDate.Subtract(lastGiftTime);
		// E.g. with 95400 seconds per gift and 95000 elapsed, 400 seconds remain and the text
		// reads 00:06:40.
		var timeRemaining = TimeSpan.FromSeconds(newGiftSeconds - timeDifference.TotalSeconds);

		if (timeRemaining.TotalSeconds <= 0)
		{
			CountdownTimerText.text = string.Empty;
		}
		else
		{
			CountdownTimerText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeRemaining.Hours, timeRemaining.Minutes, timeRemaining.Seconds);
		}

		return timeDifference.TotalSeconds >= newGiftSeconds;
	}

	protected virtual void SaveNewGiftTime()
	{
		lastGiftTime = ProtectedTime.GetUTCTime();
		SecurePlayerPrefs.SetString(SaveID, lastGiftTime.ToBinary().ToString());
	}

	protected virtual void SaveRemainingTime(DateTime time)
	{
		SecurePlayerPrefs.SetString(SaveID, time.ToBinary().ToString());
	}

	protected DateTime LoadLastResupplyTime()
	{
		var value = SecurePlayerPrefs.GetString(SaveID, "NoTime");

		// On first run the claim time is set a year back and saved, so the gift is available at
		// once for any rate under a year.
		if (value == "NoTime")
		{
			var oldDate = ProtectedTime.GetUTCTime().AddYears(-1);
			SaveRemainingTime(oldDate);
			return oldDate;
		}
		var timerLong = Convert.ToInt64(value);

		return DateTime.FromBinary(timerLong);
	}

	protected void LoadLastAdLimit()
	{
		var value = SecurePlayerPrefs.GetString(SaveID + "AdDate", "NoDate");

		if (value == "NoDate")
		{
			SetNewAdLimitDay();
			return;
		}

		var timerLong = Convert.ToInt64(value);
		var tempDate = DateTime.FromBinary(timerLong);
		// A saved window older than a day starts a new one instead of restoring the old count.
		if ((ProtectedTime.GetUTCTime() - tempDate).TotalDays >= 1)
		{
			SetNewAdLimitDay();
			return;
		}

		lastAdLimitDate = tempDate;

		adCount = SecurePlayerPrefs.GetInt(SaveID + "AdCount", 0);

		if (AdSkipTimerButton != null)
		{
			AdSkipTimerButton.Interactable = adCount < maxAdsPerDay;
		}
	}

	protected void SetNewAdLimitDay()
	{
		lastAdLimitDate = ProtectedTime.GetUTCTime();
		adCount = 0;
		SecurePlayerPrefs.SetString(SaveID + "AdDate", lastAdLimitDate.ToBinary().ToString());
		SecurePlayerPrefs.SetInt(SaveID + "AdCount", 0);
		if (AdSkipTimerButton != null)
		{
			AdSkipTimerButton.Interactable = adCount < maxAdsPerDay;
		}
	}

	protected void SaveAdLimitCount()
	{
		SecurePlayerPrefs.SetString(SaveID + "AdDate", lastAdLimitDate.ToBinary().ToString());
		SecurePlayerPrefs.SetInt(SaveID + "AdCount", adCount);
	}

	private void OnClaimGiftButton()
	{
		GiftReward.ClaimReward(ClaimGiftButton.transform.position, null);
		SaveNewGiftTime();
		SetGiftAvailable(CheckFreeGiftAvailable());

		if (OnClaimChristmasReward != null)
		{
			OnClaimChristmasReward();
		}
	}

	private void OnAdSkipTimerButton()
	{
		// The count goes up when the video is requested, not when its reward callback runs, and is
		// saved right away.
		if (adCount < maxAdsPerDay)
		{
			VideoAdHandler.ShowRewardVideo(AdSkipTimerButtonCallback);
			++adCount;
			SaveAdLimitCount();
		}

		AdSkipTimerButton.Interactable = adCount < maxAdsPerDay;
	}

	private void AdSkipTimerButtonCallback()
	{
		// Moving the last claim one hour back shortens the wait by an hour; e.g. 3 hours left
		// becomes 2.
		lastGiftTime = lastGiftTime.Subtract(TimeSpan.FromHours(1));
		SaveRemainingTime(lastGiftTime);
		SetGiftAvailable(CheckFreeGiftAvailable());
	}
}
