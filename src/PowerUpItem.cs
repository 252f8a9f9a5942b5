/*
 * Displays one power-up entry. Initialize stores the type, fetches the player's PowerUp state and
 * its Database definition, then Refresh fills in the title, amount, icon, timer and button. While
 * the power-up is active, a coroutine rewrites the remaining time every second. Disabling the
 * object stops it, and re-enabling the object refreshes the entry once either record is loaded. A
 * click asks PowerUpsManager to activate the type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.UI;
using WelbeVel.Utility;

public class PowerUpItem : MonoBehaviour 
{

	public Image Icon;
	public Text Title;
	public Text Amount;
	public Text Timer;


	private PowerUpType PowerUpType;
	private UIButton Button;

	private PowerUp curPowerUp;
	private Database.PowerUp data;


	private void OnEnable()
	{
		// Both records are null until Initialize runs, so the first enable skips Refresh.
		if (curPowerUp != null || data != null) {
			Refresh ();
		}
		// Refresh reads Button, so OnEnable must have run before Initialize calls it.
		Button = GetComponent<UIButton> ();
	}

	private void OnDisable()
	{
		StopCoroutine ("RefreshTime");
	}

	public void Initialize(PowerUpType Type)
	{
		this.PowerUpType = Type;
		curPowerUp = Singleton<PowerUpsManager>.Instance.GetPowerUp (this.PowerUpType);
		this.data = Singleton<Database> .Instance.GetPowerUp (this.PowerUpType);
		this.Refresh ();
	}

	public void Refresh()
	{
		if (curPowerUp == null) {
			curPowerUp = Singleton<PowerUpsManager>.Instance.GetPowerUp (this.PowerUpType);
		}
		if (data == null) {
			data = Singleton<Database> .Instance.GetPowerUp (this.PowerUpType);
		}
		this.Title.text = I2.Loc.ScriptLocalization.Get("PowerUps/" + this.PowerUpType.ToString());

		// With no PowerUp record, the entry shows zero and the second icon, and the button is
		// locked.
		if (curPowerUp == null) {
			this.Amount.text = "0";
			this.Icon.sprite = data.Icon2;
			Timer.gameObject.SetActive (false);
			Button.Interactable = false;
			return;
		}
	
		this.Amount.text = curPowerUp.Amount.ToString ();
		
		if (curPowerUp.Amount > 0) {
			// Every Refresh with a positive amount registers the OnClick listener once.
			Button.onClick.RemoveListener (OnClick);
			Button.onClick.AddListener (OnClick);
			// The button stays locked while the power-up is running.
			Button.Interactable = !curPowerUp.Active;
			this.Icon.sprite = data.Icon;
		} else {
			// With none left, a running power-up still shows the normal icon.
			this.Icon.sprite = curPowerUp.Active ? data.Icon : data.Icon2;
			Button.Interactable = false;
		}

		if (curPowerUp.Active) {
			SetTime ();

			StartCoroutine ("RefreshTime");
		} else {
			StopCoroutine ("RefreshTime");
		}

		Timer.gameObject.SetActive (curPowerUp.Active);

	}

	private IEnumerator RefreshTime(){
		WaitForSeconds wfs = new WaitForSeconds (1);
		while(true)
		{
			
			yield return wfs;
			SetTime ();
		}
	}

	void SetTime(){
		this.Timer.text = UtilityFunctions.FormatToTime (curPowerUp.RemainingTime, WelbeVel.Utility.TimeFormat.HHMMSS);
	}

	private void OnClick(){
		Singleton<PowerUpsManager> .Instance.ActivatePowerUp (this.PowerUpType);
	}

}
