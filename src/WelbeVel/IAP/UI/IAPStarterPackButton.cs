/*
 * Drives a shop button for a starter-pack product that bundles ammo, hard and IAP currency,
 * treasure chests and ships. SetProduct casts the product to StarterPackProduct. SetButtonInfo
 * runs the base labelling first, then fills each configured UI slot from the bundle and hides
 * slots that have nothing to show. Treasure slots look up chest art and names in the database, and
 * ship slots resolve each ship ID to a product through IAPManager. Clicks reach the base handler
 * unless IgnoreButtonClick is set.
 */
using BattleShip.IAP;
using WelbeVel.IAP.UI;
using WelbeVel.MiniGames.Treasury;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelbeVel.Analytics;

using I2.Loc;

namespace WelbeVel.IAP.UI
{
	[IAPProductMenu(typeof(StarterPackProduct))]
	public class IAPStarterPackButton : IAPButtonDefault
	{
		/// <summary>
		/// When true, pointer clicks on this button are dropped before the base click handling.
		/// </summary>
		public bool IgnoreButtonClick;

		[Header("StarterPack")]
		public GameObject IAPCurrencyObject;
		public Text IAPCurrencyText;

		public GameObject HardCurrencyObject;
		public Text HardCurrencyText;

		[Space]
		public AmmoUIItem[] AmmoUIItems;

	    [System.Serializable]
	    public class AmmoUIItem
	    {
	        public ProjectileType Type;
	        public Text AmountText;
            public GameObject Object;
        }
        
        public TreasureUIInfo[] TreasuresUI;

        public TreasureUIInfo[] ShipUI;

		public GameObject BestOffer;

		public Image SelectedIcon;

		public GameObject DiscountGameObject;
		public Text DiscountText;

		public Transform AddFxPosition;
		public Transform SubtractFxPosition;

		[System.Serializable]
		public class TreasureUIInfo
		{
			public GameObject TreasureObject;
			public Image TreasureImage;
			public Text NameText;
			public Text AmountText;
		}


		protected StarterPackProduct product;

		public override void SetProduct(WelbeVel.IAP.Products.IAPProduct product)
		{
			this.product = (StarterPackProduct)product;
			base.SetProduct(product);
		}

		public override void SetProduct(string id)
		{
			IAPProduct = Singleton<IAPManager>.Instance.GetProduct(id);
            product = (StarterPackProduct)IAPProduct;
            base.SetProduct(id);
		}

	    public override void OnPointerClick(PointerEventData eventData)
	    {
		    if (!IgnoreButtonClick)
		    {
				base.OnPointerClick(eventData);    
		    }
	    }

	    protected override void SetButtonInfo()
		{
			base.SetButtonInfo();

			if (product == null)
				return;

		    foreach (var item in AmmoUIItems)
		    {
		        // Finds the first ammo entry of the slot's type, or null. The amount text keeps
		        // its old value when none matches, and the slot shows only for a positive amount.
		        var ammo = System.Array.Find(product.Ammo, a => a.Type == item.Type);

		        if (item.AmountText != null && ammo != null)
		        {
		            item.AmountText.text = ammo.Amount.ToString();
		        }

		        if (item.Object != null)
		        {
		            item.Object.SetActive(ammo != null && ammo.Amount > 0);
		        }
		    }

			if (HardCurrencyText != null)
			{
				string strAmountNumber = product.HardCurrency.ToString();
				// Same digit grouping as elsewhere: 25000 has length 5, which gives one gap and a
				// space at 5-3 = 2, giving "25 000".
				int triDigitsCount = Mathf.FloorToInt((strAmountNumber.Length - 1) / 3f);
				int length = strAmountNumber.Length;
				int numberOfInterval = 0;
				for (int i = 0; i < triDigitsCount; i++)
				{
					strAmountNumber = strAmountNumber.Insert(length - (3 * numberOfInterval + 3), " ");
					numberOfInterval++;
				}
				HardCurrencyText.text = strAmountNumber;
			}
			if (HardCurrencyObject != null)
			{
				// Currency rows are shown only for amounts above zero.
				HardCurrencyObject.SetActive((product.HardCurrency > 0));
			}

			if (IAPCurrencyText != null)
			{
				IAPCurrencyText.text = product.IAPCurrency.ToString();
			}
			if (IAPCurrencyObject != null)
			{
				IAPCurrencyObject.SetActive((product.IAPCurrency > 0));
			}

			if (TitleText != null && !string.IsNullOrEmpty(product.LocalizedTitle))
			{
				TitleText.text = ScriptLocalization.Get(product.LocalizedTitle);
			}

			if (SelectedIcon != null)
			{
				SelectedIcon.sprite = product.SelectedSprite;
			}

			if (Image != null)
			{
				Image.sprite = product.Sprite;
			}

			if (DiscountGameObject != null)
				DiscountGameObject.SetActive(!string.IsNullOrEmpty(product.DiscountUIText));
			
			if (DiscountText != null)
				DiscountText.text = product.DiscountUIText;

			if (BestOffer != null)
				BestOffer.SetActive(product.BestOffer);
			for (int i = 0; i < TreasuresUI.Length; i++)
			{
			    var item = TreasuresUI[i];

			    // Slot i is filled from the i-th treasure; slots beyond the product's treasures
			    // are hidden.
			    if (i < product.Treasures.Length && item.TreasureObject != null)
			    {
			        TreasureInfo treasure = product.Treasures[i];
			        // Chests are looked up by name. When none is found, the slot still shows with
			        // its amount but keeps its old image and name.
			        TreasureChest chestInfo = Database.Instance.GlobalTreasuryItems.GetTreasureChest(treasure.Name);
			        if (item.AmountText != null)
			        {
			            item.AmountText.text = treasure.Amount.ToString();
			        }

			        if (item.TreasureImage != null && chestInfo != null)
			        {
			            item.TreasureImage.sprite = chestInfo.Icon;
			        }

			        if (item.NameText != null && chestInfo != null)
			        {
			            item.NameText.text = chestInfo.ItemName;
			        }

			        item.TreasureObject.SetActive(true);

			    }
			    else if(item.TreasureObject != null)
			    {
			        item.TreasureObject.SetActive(false);
			    }
			}

			// Ship slots follow the same rule as treasure slots: index i maps to the i-th ship ID,
			// and extra slots are hidden.
			for (int i = 0; i < ShipUI.Length; i++)
			{
			    var item = ShipUI[i];
			    if (i < product.Ships.Length && item.TreasureObject != null)
			    {
			        string shipId = product.Ships[i];
			        WelbeVel.IAP.Products.IAPProduct shipProduct = Singleton<IAPManager>.Instance.GetProduct(shipId);

			        // Only ship IDs that resolve to a DefaultProduct give a sprite and title; any
			        // other result hides the slot.
			        WelbeVel.IAP.Products.DefaultProduct defaultShipProduct = shipProduct as WelbeVel.IAP.Products.DefaultProduct;
			        if (defaultShipProduct != null)
			        {
			            if (item.TreasureImage != null)
			            {
			                item.TreasureImage.sprite = defaultShipProduct.Sprite;
			            }

			            if (item.NameText != null)
			            {
			                item.NameText.text = defaultShipProduct.Titel;
			            }

			            if (item.TreasureObject != null)
			            {
			                item.TreasureObject.SetActive(true);
			            }
			        }
			        else if (item.TreasureObject != null)
			        {
			            item.TreasureObject.SetActive(false);
			        }

			    }
			    else if (item.TreasureObject != null)
			    {
			        item.TreasureObject.SetActive(false);
			    }
			}

		}
	}
}
