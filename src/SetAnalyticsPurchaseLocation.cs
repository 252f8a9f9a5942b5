/*
 * While enabled, sets the analytics purchase location to this offer type and its shown count;
 * disabling resets it to "Hub".
 */
using UnityEngine;
using WelbeVel;

public class SetAnalyticsPurchaseLocation : MonoBehaviour
{
	public string SpecialOfferType;

	void OnEnable()
	{
		AnalyticsFacilitator.IAPLocation = SpecialOfferType + " Special Offer, " + Account.Instance.SpecialOfferShownCounter + " times shown";
	}

	void OnDisable()
	{
		AnalyticsFacilitator.IAPLocation = "Hub";
	}
}
