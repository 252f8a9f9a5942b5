/*
 * Puts the timed gift page behind an in-app purchase. Without the product bought, both gift groups
 * are hidden and a no-subscription group shows instead. The timer is kept under its own save key.
 */
using UnityEngine;
using WelbeVel.IAP.UI;
using WelbeVel.Quests;
using WelbeVel.Utility;

public class ChristmasGiftSubscription : ChristmasTreePage
{
	[Header("IAP")]
	[IAPProductsName]
	public string ProductId;

	protected WelbeVel.IAP.Products.IAPProduct _product;

	[SerializeField]
	private GameObject NoSubscriptionGroup;

	protected override string SaveID { get { return "ChristmasGiftSubscriptionLastResupplyTime"; } }

	protected override void Awake()
	{
		// Looked up before base.Awake, because base.Awake already calls SetGiftAvailable, which
		// reads _product.
		_product = WelbeVel.Singleton<WelbeVel.IAP.IAPManager>.Instance.GetProduct(ProductId);
		base.Awake();
	}

	protected override void SetGiftAvailable(bool giftAvailable)
	{
		if (_product.IsPurchased)
		{
			NoSubscriptionGroup.SetActive(false);
			base.SetGiftAvailable(giftAvailable);
		}
		else
		{
			GiftAvailableGroup.SetActive(false);
			GiftNotAvailableGroup.SetActive(false);
			NoSubscriptionGroup.SetActive(true);
		}
	}
}
