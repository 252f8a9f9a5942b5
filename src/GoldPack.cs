/*
 * Drives a shop button for a gold pack that is paid for with in-game IAP currency rather than
 * through the store. Purchase asks the account's IapCurrencyProperty to spend the product's
 * IAPCurrencyPrice, with its effect at SubtractFxPosition. Only when that spend succeeds does it
 * call the product's OnProductPurchase. OnPurchase, attached to the product's OnPurchase event,
 * plays a hard-currency effect at AddFxPosition and logs analytics outside the editor and test
 * mode.
 */
using BattleShip.IAP;
using WelbeVel;
using WelbeVel.IAP;
using WelbeVel.IAP.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelbeVel.Analytics;

using I2.Loc;

public class GoldPack : IAPButtonDefault
{
	public GameObject DiscountGameObject;
	public Text DiscountText;
	[Space]
	public Transform AddFxPosition;
	public Transform SubtractFxPosition;

	protected HardCurrencyProduct product;

	public override void SetProduct(WelbeVel.IAP.Products.IAPProduct product)
	{
		this.product = (HardCurrencyProduct)product;
		this.product.OnPurchase += OnPurchase;
		base.SetProduct(product);
	}

	public override void OnDestroy()
	{
		if (product != null)
		{
			product.OnPurchase -= OnPurchase;
		}

		base.OnDestroy();
	}

	public override void SetProduct(string id)
	{
		IAPProduct = Singleton<IAPManager>.Instance.GetProduct(id);
		product = (HardCurrencyProduct)IAPProduct;
		base.SetProduct(id);
	}

    public override void OnPointerClick(PointerEventData eventData)
    { }

	public void Purchase()
	{
		if (Account.Instance.IapCurrencyProperty.PurchaseItem(product.IAPCurrencyPrice, SubtractFxPosition.position, product.ID))
		{
			product.OnProductPurchase();
		}
	}

	private void OnPurchase()
	{
		if (product != null && AddFxPosition != null)
		{
			Account.Instance.HardCurrencyProperty.PlayCurrencyFx(product.Amount, AddFxPosition.position);
		}

		if (!Application.isEditor && !IAPManager.Instance.TestMode)
			AnalyticsManager.CreateEvent("GoldPacks", AnalyticsFacilitator.IAPLocation + ": Purchased " +
												  product.Amount.ToString() + " Gold");
	}

	protected override void SetButtonInfo()
    {
	    if (PriceText != null && product != null)
	    {
		    // The price shown is the IAP-currency cost, not a store price.
		    PriceText.text = product.IAPCurrencyPrice.ToString();
	    }

		if (DescriptionText != null)
		{
			string strAmountNumber = product.Amount.ToString();
			// Groups digits in threes with spaces. For 1234567, length 7 gives floor(6/3) = 2
			// gaps; a space goes in at 7-3 = 4, giving "1234 567", then at 7-6 = 1, giving "1 234
			// 567". Positions come from the original length and move leftwards, so each insert
			// leaves the next position valid.
			int triDigitsCount = Mathf.FloorToInt((strAmountNumber.Length - 1) / 3f);
			int length = strAmountNumber.Length;
			int numberOfInterval = 0;
			for (int i = 0; i < triDigitsCount; i++)
			{
				strAmountNumber = strAmountNumber.Insert(length - (3 * numberOfInterval + 3), " ");
				numberOfInterval++;
			}
			DescriptionText.text = strAmountNumber;
		}

		if (TitleText != null && !string.IsNullOrEmpty(product.LocalizedTitle))
		{
			TitleText.text = ScriptLocalization.Get(product.LocalizedTitle);
		}

		if (DiscountGameObject != null)
			DiscountGameObject.SetActive(!string.IsNullOrEmpty(product.DiscountUIText));
		
		if (DiscountText != null)
			DiscountText.text = product.DiscountUIText;
    }
}
