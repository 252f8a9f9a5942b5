/*
 * Drives a shop button for a gem pack bought through the store. The button's product is cast to
 * IAPCurrencyProduct, its labels show the amount, title, discount and the store's localized price,
 * and Purchase asks IAPManager to buy it. When the product's OnPurchase event fires, the handler
 * plays a currency effect at CurrencyFxPosition and logs an analytics event. The handler is
 * attached once, guarded by registered, and detached in OnDestroy.
 */
using BattleShip.IAP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.IAP;
using WelbeVel.IAP.SpecialOffers.UI;
using WelbeVel.Analytics;

using I2.Loc;

public class GemPack : IAPButtonSpecialOffer
{
	[Space]
	public Transform CurrencyFxPosition;

	protected IAPCurrencyProduct product;
	/// <summary>
	/// Set the first time either SetProduct overload attaches OnPurchase, so later calls do not add
	/// the handler again.
	/// </summary>
	private bool registered;

	public override void SetProduct(WelbeVel.IAP.Products.IAPProduct product)
	{
		this.product = (IAPCurrencyProduct)product;
		if (!registered)
		{
			this.product.OnPurchase += OnPurchase;
			registered = true;
		}
		base.SetProduct(product);

		
	}

	public override void SetProduct(string id)
	{
		IAPProduct = Singleton<IAPManager>.Instance.GetProduct(id);
		product = (IAPCurrencyProduct)IAPProduct;
		if (!registered)
		{
			product.OnPurchase += OnPurchase;
			registered = true;
		}

		base.SetProduct(id);
	}

    /// <summary>
    /// Empty, so a pointer click runs none of the base click handling; buying goes through Purchase
    /// instead.
    /// </summary>
    public override void OnPointerClick(PointerEventData eventData)
    { }

	public void Purchase()
	{
        Singleton<IAPManager>.Instance.BuyProduct(IAPProduct.ID);
	}

	public override void SetProductInfo(UnityEngine.Purchasing.ProductMetadata metadata)
	{
		if (PriceText != null)
		{
			// Shows the store's own localized price string from Unity Purchasing metadata rather
			// than a number formatted here.
			PriceText.text = metadata.localizedPriceString;
		}
	}

	protected override void SetButtonInfo()
	{
		if (product != null)
		{
			if (DescriptionText != null)
			{
				DescriptionText.text = product.Amount.ToString();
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

	private void OnPurchase()
	{
		if (product != null && CurrencyFxPosition != null)
		{
			Account.Instance.IapCurrencyProperty.PlayCurrencyFx(product.Amount, CurrencyFxPosition.position);
		}

		// Analytics are skipped in the editor and in IAPManager's test mode.
		if (!Application.isEditor && !IAPManager.Instance.TestMode)
			AnalyticsManager.CreateEvent("GemsPacks", AnalyticsFacilitator.IAPLocation + ": Purchased " +
												  product.Amount.ToString() + " Gems");
	}

	public override void OnDestroy()
	{
		if (registered)
		{
			product.OnPurchase -= OnPurchase;
		}
		base.OnDestroy();
	}
}
