/*
 * Shows one special offer on a button: OnEnable looks up the offer from IAPManager by ProductId
 * and subscribes SetButtonInformation to its OnNewOffer event, so each new offer redraws the
 * button; OnDisable and OnDestroy remove that subscription. SetButtonInformation copies the
 * offer's product, price, sprite, discount and end time into the UI, and takes the struck-out old
 * price from the priciest product in the same group. A coroutine started in Start redraws the
 * countdown from OfferEndTime every real-time second. SetButtonState shows or hides the offer, can
 * open a matching full-screen offer once per account, and adds or removes the OnPurchase listener.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.IAP.Products;
using System;
using WelbeVel.IAP.UI;

namespace WelbeVel.IAP.SpecialOffers.UI
{

    /// <summary>
    /// Displays the offer that only once available
    /// </summary>
    [IAPProductMenu(typeof(SpecialOfferBase), true)]
    public class IAPButtonCurrentSpecialOffer : IAPButtonDefault
    {
        /// <summary>
        /// When true the offer stays visible and only the discount, timer and old price follow
        /// isSpecialOffer; when false the whole button state follows isSpecialOffer and the
        /// purchase state.
        /// </summary>
        [Header("Special Offer Information")]
        public bool ShowDefaultOffer;
        [IAPProductsName]
        public string SpecificProductId = string.Empty;

        public Text OldPriceText;
        public GameObject OldPriceObject;

        [Space]
        public Text TimerText;
        public GameObject TimerObject;

        [Space]
        public Text DiscountText;
        public GameObject DiscountGameObject;
        public GameObject SpecialOfferGameObject;

        /// <summary>
        /// Looked up once; later enables reuse the same offer rather than asking IAPManager again.
        /// </summary>
        public SpecialOfferBase specialOfferBase { get; protected set; }
        protected StringBuilder stringBuilder;
        protected IEnumerator updateTimerText;
        public IAPButtonSpecialOffer[] FullScreenOffers;
        /// <summary>
        /// Full-screen offer opened alongside this button; it is found by product ID unless exactly
        /// one candidate is assigned.
        /// </summary>
        protected IAPButtonSpecialOffer matchingOffer;

        private bool shownSpecialOffer;
        /// <summary>
        /// Default value is DateTime.MinValue, so before any offer sets it the countdown goes
        /// negative and is clamped to 00:00:00.
        /// </summary>
        protected DateTime OfferEndTime = new DateTime();

        protected override void Awake()
        {
            base.Awake();
            // Capacity 10 fits the eight characters of "HH:MM:SS".
            stringBuilder = new StringBuilder(10);
        }

        protected override void Start()
        {
            base.Start();
            // The coroutine runs for the object's lifetime even when TimerText is unassigned; in
            // that case it only waits and restarts.
            StartCoroutine(updateTimerText = UpdateTimerText());
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Subscribes on every enable; the matching unsubscribe in OnDisable keeps at most one
            // live handler.
            SetSpecialOffer();
            if (FullScreenOffers != null)
            {
                // With a single full-screen offer it is taken as the match without comparing
                // product IDs.
                if (FullScreenOffers.Length == 1)
                {
                    matchingOffer = FullScreenOffers[0];
                }
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (specialOfferBase != null)
            {
                specialOfferBase.OnNewOffer -= SetButtonInformation;
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

            // For safety if object gets destroyed the special offer returns the last event subscriber as null
            if (specialOfferBase != null)
            {
                // Removing a delegate that is not subscribed leaves the event unchanged, so a
                // second removal after OnDisable does no harm.
                specialOfferBase.OnNewOffer -= SetButtonInformation;
            }
        }

        protected virtual void SetSpecialOffer()
        {
            if (specialOfferBase == null)
            {
                specialOfferBase = Singleton<IAPManager>.Instance.GetSpecialOffer(ProductId);
            }
            if (specialOfferBase != null)
            {
                specialOfferBase.OnNewOffer += SetButtonInformation;
                SetButtonInformation(specialOfferBase, specialOfferBase.IsSpecialOffer);
            }
            else
            {
                SpecialOfferGameObject.SetActive(false);
            }
        }

        protected virtual void SetButtonInformation(SpecialOfferBase specialOffer, bool isSpecialOffer)
        {
            // The offer's product replaces IAPProduct, so later purchase checks and price lookups
            // use the offer's product.
            IAPProduct = specialOffer.GetProduct();
            
            if(!string.IsNullOrEmpty(SpecificProductId) && IAPProduct != null && IAPProduct.ID != SpecificProductId)
            {
                SpecialOfferGameObject.SetActive(false);
                return;
            }

            if (ShowDefaultOffer)
            {
                if (DiscountGameObject != null)
                {
                    DiscountGameObject.SetActive(isSpecialOffer);
                }
                if (TimerObject != null)
                {
                    TimerObject.SetActive(isSpecialOffer);
                }
                if (OldPriceObject != null)
                {
                    OldPriceObject.SetActive(isSpecialOffer);
                }
            }
            else
            {
                if (DiscountGameObject != null)
                {
                    DiscountGameObject.SetActive(true);
                }
                if (TimerObject != null)
                {
                    TimerObject.SetActive(true);
                }
                // Visible and interactable only while the offer is live and its product is
                // unbought.
                SetButtonState(isSpecialOffer && !IAPProduct.IsPurchased);

                // Outside a live offer, with ShowDefaultOffer off, nothing below runs, so prices,
                // timer and discount keep their previous values.
                if (!isSpecialOffer) return;
            }

            if (IAPProduct == null)
            {
                SpecialOfferGameObject.SetActive(false);
                return;
            }

            DefaultProduct defaultProduct = (DefaultProduct)IAPProduct;
            if (defaultProduct == null)
            {
                return;
            }

            // Read by the timer coroutine on its next tick, so the countdown switches to the new
            // offer within a second.
            OfferEndTime = specialOffer.GetEndTime();

            var specialOfferID = specialOffer.GetProduct().ID;

            if (FullScreenOffers != null)
            {
                if (matchingOffer == null)
                {
                    matchingOffer = Array.Find(FullScreenOffers, x => x != null && x.ProductId == specialOfferID);
                }
            }

            if (defaultProduct != null)
            {
                defaultProduct.GetProductMetadata(SetProductInfo);
                // A bought offer still shows but cannot be clicked.
                button.Interactable = !defaultProduct.IsPurchased;

                if (Image != null && defaultProduct.Sprite != null)
                {
                    Image.sprite = defaultProduct.Sprite;
                }

                // Set the old price object to true. Allows for only Menu Ui/selectable to toggle the visibility of the object
                if (OldPriceObject != null)
                {
                    OldPriceObject.SetActive(true);
                }

                // Assign the price of the offer group's most expensive product
                var mostExpensiveProduct = GetMostExpensiveIAP(defaultProduct.ProductGroup);
                if (mostExpensiveProduct != null && OldPriceText != null)
                {
                    mostExpensiveProduct.GetProductMetadata((meta) => OldPriceText.text = meta.localizedPriceString);
                }
            }

            string discount;
            if (DiscountText != null)
            {
                // The discount text is written only when a discount is found; otherwise it keeps
                // its earlier text.
                if (IAPUtility.GetSpecialOfferDiscount(IAPProduct, out discount))
                {
                    DiscountText.text = discount;
                }
            }
        }

        /// <summary>
        /// Each run formats the time left once, waits one real-time second (unaffected by
        /// Time.timeScale), then starts a fresh copy of itself and stores it in updateTimerText.
        /// For example, 1 h 2 min 5 s left shows "01:02:05"; because TimeSpan.Hours excludes whole
        /// days, 26 hours left shows "02:00:00".
        /// </summary>
        protected IEnumerator UpdateTimerText()
        {
            if (TimerText != null)
            {
                var currentTime = OfferEndTime.Subtract(DateTime.UtcNow);
                if (currentTime.Ticks < 0)
                {
                    currentTime = new TimeSpan();
                }
                // Resetting the length reuses the same buffer on every tick.
                stringBuilder.Length = 0;
                stringBuilder.AppendFormat("{0:D2}:{1:D2}:{2:D2}", currentTime.Hours, currentTime.Minutes, currentTime.Seconds);
                TimerText.text = stringBuilder.ToString();
            }
            yield return new WaitForSecondsRealtime(1f);
            StartCoroutine(updateTimerText = UpdateTimerText());
        }

        /// <summary>
        /// Returns the product with the highest Price in the named group, keeping the first one on
        /// ties; for example prices 1.99, 4.99 and 4.99 return the first 4.99 product. Returns null
        /// for an empty group or when no price is above zero.
        /// </summary>
        protected DefaultProduct GetMostExpensiveIAP(string groupName)
        {
            var productGroup = Singleton<IAPManager>.Instance.GetProductGroup(groupName);
            DefaultProduct mostExpensive = null;
            // Starting at zero means products priced at zero or below are never picked.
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

        public override void SetButtonState(bool value)
        {
            // ButtonState.None has no case here, so that mode changes nothing but the purchase
            // listener.
            switch (ProductPurchaseState)
            {
                case IAPButton.ButtonState.DisableObject:
                    button.Interactable = value;

                    if (SpecialOfferGameObject != null)
                    {
                        SpecialOfferGameObject.SetActive(value);

                        // Find the matching full screen offer for this product ID if one hasn't been found yet
                        if (IAPProduct != null && matchingOffer == null && FullScreenOffers != null)
                        {
                            var productID = IAPProduct.ID;
                            matchingOffer = Array.Find(FullScreenOffers, x => x != null && x.ProductId == productID);
                        }

                        // If there is a matching offer, activate it when enabling this button
                        if (matchingOffer != null && Singleton<FullScreenOfferHandler>.Instance.FullScreenOfferState.IsActive)
                        {
                            // Hiding always goes through; showing only happens if the account has
                            // not yet been shown an offer. The flag is set on both paths, so a
                            // hide also counts as shown.
                            if (!value || (value && !Singleton<Account>.Instance.ShownSpecialOffer))
                            {
                                Singleton<Account>.Instance.ShownSpecialOffer = true;

                                // During the tutorial the full-screen offer stays closed even when
                                // the button is shown.
                                matchingOffer.gameObject.SetActive(value && !Analytics.AnalyticsManager.IsTutorial);
                            }
                        }
                    }

                    if (SpecialOfferGameObject == null)
                    {
                        Debug.LogWarning("Special Offer GameObject is NULL");
                    }

                    break;
                case IAPButton.ButtonState.DisableInteractable:
                    button.Interactable = value;
                    break;
            }

            // The purchase listener lives only while the button is enabled for purchase.
            if (value)
            {
                Singleton<IAPManager>.Instance.OnPurchase.AddListener(OnProductPurchase);
            }
            else
            {
                Singleton<IAPManager>.Instance.OnPurchase.RemoveListener(OnProductPurchase);
            }
        }
    }
}
