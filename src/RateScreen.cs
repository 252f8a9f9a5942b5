/*
 * Opens the rate-me message box at start once AskToRate reaches 3 and NoRate is unset. Rate opens
 * the store page and sets NoRate so the box never opens again, while NotNow resets the counter to
 * zero.
 */
using UnityEngine;
using WelbeVel.Analytics;
using WelbeVel.UI;

public class RateScreen: MonoBehaviour {

	[MenuName]
	public string RateScreenName;

	public GameObject RateButton;

	void Start() {
		RateButton.SetActive(false);
		if(PlayerPrefs.GetInt("NoRate", 0) == 0 && PlayerPrefs.GetInt("AskToRate", 0) >= 3) {
			MenuManager.Instance.MessageBox(RateScreenName, MessageType.RateMe, Rate);
		}
	}

	void ShowRateButton() {
		RateButton.SetActive(true);
	}

	public void Rate() {
		Application.OpenURL("market://details?id=" + vg_interstitial.GBundleId);
		PlayerPrefs.SetInt("NoRate", 1);
		AnalyticsManager.CreateEvent("Social", "Pressed Rate");
		Close();
	}

	public void NotNow() {
		PlayerPrefs.SetInt("AskToRate", 0);
		Close();
	}

	public void Close() {
		MenuManager.Instance.CloseMenu(RateScreenName);
	}

}
