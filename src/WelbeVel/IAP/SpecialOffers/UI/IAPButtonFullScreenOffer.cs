/*
 * Runs a full-screen offer popup for one product. At each lifecycle step it checks
 * SpecialOfferBase.SpecialOffersBlocked and, while offers are blocked, deactivates itself without
 * running the base setup. On enable, an already-bought product refreshes the UI, hides the popup
 * and fires OnAlreadyPurchasedOrUnavailable; otherwise an analytics PresentOffer event is logged.
 * Enable then opens the mission map menu and listens for the global turn-off event; disable closes
 * the menu, stops listening and fires OnClose. SetProduct fills price, image, old price from the
 * group's priciest product and discount text.
 */
using UnityEngine;
using WelbeVel.IAP.UI;
using UnityEngine.UI;
using WelbeVel.IAP.Products;
using System.Text;
using System;
using WelbeVel.Analytics;
using UnityEngine.Purchasing;

namespace WelbeVel.IAP.SpecialOffers.UI
{
    public class IAPButtonFullScreenOffer : IAPButtonDefault
    {
        [Header("Special Offer Information")]
        public bool ShowDefaultOffer;

        [Space]
        public Text DefaultPrice;
        public GameObject DefaultPriceGameObject;

        public Text DiscountText;
        public GameObject DiscountGameObject;

        protected SpecialOfferBase currentSpecialOffer;
        /// <summary>
        /// Cached cast of IAPProduct made in SetProduct; until then it is null and the purchase
        /// check in OnEnable is skipped.
        /// </summary>
        protected DefaultProduct defaultProduct;
        protected StringBuilder stringBuilder;

        /// <summary>
        /// Raised from OnEnable when the product is already bought, right after the popup hides
        /// itself.
        /// </summary>
        public Action OnAlreadyPurchasedOrUnavailable;
        /// <summary>
        /// Raised on every disable while offers are not blocked, including after a purchase or the
        /// turn-off event.
        /// </summary>
        public Action OnClose;

        protected DateTime OfferEndTime = new DateTime();

        protected override void Awake()
        {
            // Returning before base.Awake leaves the base button setup undone while offers are
            // blocked.
            if (SpecialOfferBase.SpecialOffersBlocked)
            {
                gameObject.SetActive(false);
                return;
            }

            base.Awake();

            stringBuilder = new StringBuilder(10);
        }

        protected override void OnEnable()
        {
            if (SpecialOfferBase.SpecialOffersBlocked)
            {
                gameObject.SetActive(false);
                return;
            }

            base.OnEnable();
            if (defaultProduct != null && defaultProduct.IsPurchased)
            {
                SetSpecialOfferInformation();
                gameObject.SetActive(false);
                if (OnAlreadyPurchasedOrUnavailable != null)
                {
                    OnAlreadyPurchasedOrUnavailable();
                }
            }
            else
            {
                // Logged only when the offer is actually presented, keyed by ProductId.
                AnalyticsManager.CreateEvent(AnalyticsEventType.PresentOffer, ProductId);
            }

            // Paired with CloseMenu in OnDisable.
            MissionMap.MissionMapEvents.OpenMenu();

            EventManager.OnTurnOffSpecialOffers += EventManager_OnTurnOffSpecialOffers;
        }

        protected override void OnDisable()
        {
            // While blocked, OnEnable subscribed nothing and opened no menu, so there is nothing
            // to undo and OnClose is not raised.
            if (SpecialOfferBase.SpecialOffersBlocked)
            {
                return;
            }

            base.OnDisable();
            MissionMap.MissionMapEvents.CloseMenu();
            EventManager.OnTurnOffSpecialOffers -= EventManager_OnTurnOffSpecialOffers;

            if (OnClose != null)
            {
                OnClose();
            }
        }

        protected override void Start()
        {
            if (SpecialOfferBase.SpecialOffersBlocked)
            {
                gameObject.SetActive(false);
                return;
            }

            base.Start();
        }

        public override void SetProduct(string id)
        {
            if (IAPProduct != null)
            {
                // Clears the previous product's state first; in DisableObject mode this
                // deactivates the popup until the new product re-enables it.
                SetButtonState(false);
            }
            ProductId = id;
            // An empty id clears ProductId but leaves the previous IAPProduct and UI in place.
            if (id == string.Empty) return;
            IAPProduct = Singleton<IAPManager>.Instance.GetProduct(id);
            defaultProduct = (DefaultProduct)IAPProduct;
            SetSpecialOfferInformation();
            if (IAPProduct != null)
            {
                SetButtonInfo();
                SetButtonState(!IAPProduct.IsPurchased && IAPProduct != null);
            }
        }

        /// <summary>
        /// Any global request to turn off special offers closes this popup, and through OnDisable
        /// raises OnClose.
        /// </summary>
        private void EventManager_OnTurnOffSpecialOffers()
        {
            gameObject.SetActive(false);
        }

        public override void SetProduct(IAPProduct product)
        {
            if (IAPProduct != null)
            {
                SetButtonState(false);
            }
            ProductId = product.ID;
            IAPProduct = product;
            defaultProduct = (DefaultProduct)IAPProduct;
            SetSpecialOfferInformation();
            if (IAPProduct != null)
            {
                SetButtonInfo();
                SetButtonState(!IAPProduct.IsPurchased && IAPProduct != null);
            }
        }

        /// <summary>
        /// Adds the old price on top of the base title, price and image.
        /// </summary>
        protected override void SetButtonInfo()
        {
            base.SetButtonInfo();

            // Set the old price the special offer product
            if (defaultProduct != null)
            {
                if (DefaultPrice != null)
                {
                    // Assign the price of the offer group's most expensive product
                    var mostExpensiveProduct = GetMostExpensiveIAP(defaultProduct.ProductGroup);
                    if (mostExpensiveProduct != null && DefaultPrice != null)
                    {
                        mostExpensiveProduct.GetProductMetadata((meta) => DefaultPrice.text = meta.localizedPriceString);
                    }
                }
            }
        }

        /// <summary>
        /// Same selection as the special offer button: the highest positive Price in the group,
        /// with the first one kept on ties, or null.
        /// </summary>
        protected DefaultProduct GetMostExpensiveIAP(string groupName)
        {
            var productGroup = Singleton<IAPManager>.Instance.GetProductGroup(groupName);
            DefaultProduct mostExpensive = null;
            float currentMaxPrice = 0;
            foreach (var offer in productGroup)
            {
                var defaultOffer = offer as DefaultProduct;
                if (defaultOffer == null) continue;

                if (defaultOffer.Price > currentMaxPrice)
                {
                    currentMaxPrice = defaultOffer.Price;
                    mostExpensive = defaultOffer;
                }

            }

            return mostExpensive;
        }

        // For what the FSO needs specifically
        protected virtual void SetSpecialOfferInformation()
        {
            if (defaultProduct != null)
            {
                defaultProduct.GetProductMetadata(SetProductInfo);
                button.Interactable = !defaultProduct.IsPurchased;

                if (Image != null && defaultProduct.Sprite != null)
                {
                    Image.sprite = defaultProduct.Sprite;
                }
            }



            string discount;
            if (DiscountText != null)
            {
                if (IAPUtility.GetSpecialOfferDiscount(IAPProduct, out discount))
                {
                    DiscountText.text = discount;
                }
            }
        }

        /// <summary>
        /// The base version is not called, so this override neither adds nor removes the OnPurchase
        /// listener, and ButtonState.None changes nothing.
        /// </summary>
        public override void SetButtonState(bool value)
        {
            switch (ProductPurchaseState)
            {
                case ButtonState.DisableObject:
                    gameObject.SetActive(value);
                    break;
                case ButtonState.DisableInteractable:
                    button.Interactable = value;
                    break;
            }
        }
    }
}
