/*
 * A spin wheel whose spins are bought through in-app purchases, with the bought count stored under
 * its own key. Save and Load call the base with false and then store or read the count through
 * SaveSpin and LoadSpin. BuySpins maps an amount to a product name and remembers the amount.
 * Purchase attaches the success and failure handlers and then asks the IAP manager to buy.
 * OnPurchase adds the remembered amount. Either outcome detaches both handlers.
 * OnSpinWheelComplete plays the win effect, grants the reward, raises the completion events and
 * saves.
 */
using UnityEngine;
using WelbeVel.IAP.Products;
using WelbeVel;
using WelbeVel.Analytics;
using WelbeVel.IAP;
using DG.Tweening;

public class PaidSpin : WelbeVel.SpinTheWheel.DailySpin {

	#region Save / Load
	/// <summary>
	/// Passes false to the base and then calls SaveSpin itself, which here stores the purchased
	/// count under its own key.
	/// </summary>
	public override void Save(bool doSaveSpin = true){
		base.Save (false);

		SaveSpin ();
	}

	public override void Load(bool doLoadSpin = true){
		base.Load (false);

		LoadSpin ();
	}
	#endregion

	#region Save / Load Spin
	public override void SaveSpin(){
		SecurePlayerPrefs.SetInt ("SpinTheWheel_IAPSpins", _spinCount);
	}

	public override void LoadSpin(){
		// With nothing stored the count defaults to 0, so a new player starts with no purchased
		// spins.
		_spinCount = SecurePlayerPrefs.GetInt ("SpinTheWheel_IAPSpins", 0);
	}
	#endregion

	#region SpinWheel
	protected override void OnSpinWheelComplete(){
		WheelItems[CurrentItem].PlayWinningEffect();

		//get the rewards for Non Treasure Chest cases
		if(WheelItems [CurrentItem].ItemName != "Treasure Chest") {
			WheelItems [CurrentItem].GetReward ();
		} else {
			// The Treasure Chest reward is granted 1.5 seconds after the win effect starts.
			// SetUpdate(true) runs the delay on unscaled time, so it still fires while timeScale
			// is 0.
			DOVirtual.DelayedCall (1.5F, delegate {
				WheelItems[CurrentItem].GetReward();
			}).SetUpdate(true);
		}

		if(TextShakeEffect != null){
			TextShakeEffect.gameObject.SetActive(true);
			TextShakeEffect.SetTextValue(WheelItems[CurrentItem].PopupMessage);
		}
		
		TweenWheelToMidPoint();
		ItemClaimed(CurrentItem);
		
		if(SpinWheelComplete != null){
			SpinWheelComplete.Invoke();
		}

		if(OnSpinComplete != null){
			OnSpinComplete(this);
		}
		
		Save();
		SpinChanged();
	}
	#endregion

	#region PurchaseLogic
	public void BuySpins(int BuyAmount)
	{
		string ProductName = string.Empty;
		// The amount is kept in a field because OnPurchase reads it later, when the purchase
		// callback fires. A second BuySpins before then overwrites it.
		IAPspinBuyAmount = BuyAmount;
		switch (BuyAmount)
		{
		case 1:
			ProductName = "IAPSpinPack1";
			break;
		case 3:
			ProductName = "IAPSpinPack2";
			break;
		case 5:
			ProductName = "IAPSpinPack3";
			break;
		default:
			break;
		}
		// Any amount other than 1, 3 or 5 leaves the name empty, and nothing is bought.
		if (ProductName != string.Empty)
		{
			Purchase(ProductName);
		}
	}

	public void Purchase(string ProductName)
	{
		var product = Singleton<IAPManager>.Instance.GetProduct(ProductName);
		productToBuy = (BattleShip.IAP.IAPCurrencyProduct)product;
		// Both handlers are attached before BuyProduct, so a result raised during that call is
		// still caught. Each handler detaches both, so every purchase attempt subscribes exactly
		// once.
		productToBuy.OnPurchase += OnPurchase;
		productToBuy.OnPurchaseFailed += OnPurchaseFailed;
		Singleton<IAPManager>.Instance.BuyProduct(product.ID);

		// The analytics event is logged when the purchase is requested, not when it succeeds, and
		// only on device builds outside IAP test mode.
		if (Application.isEditor == false) {
			if (Singleton<IAPManager>.Instance.TestMode == false) {
				AnalyticsManager.CreateEvent ("IAP SpinPack", AnalyticsFacilitator.IAPLocation + ": Purchased " + product.ID.ToString()); 
			} 
		}
	}
		
	public void OnPurchase()
	{
		// Adds the amount remembered by BuySpins. For example, after BuySpins(3), a count of 2
		// becomes 5.
		SpinCount += IAPspinBuyAmount;
		
		productToBuy.OnPurchase -= OnPurchase;
		productToBuy.OnPurchaseFailed -= OnPurchaseFailed;
		
		Save();
	}
	
	public void OnPurchaseFailed()
	{
		productToBuy.OnPurchase -= OnPurchase;
		productToBuy.OnPurchaseFailed -= OnPurchaseFailed;
	}
	#endregion
}
