using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WelbeVel.IAP.Products;
using WelbeVel.UI;
using UnityEngine.Purchasing;

namespace WelbeVel.IAP.UI
{
    /// <summary>
    /// Base IAP button that displays the IAP's info and makes subscribes to the ProductPurchased event. This version only uses DefaultProducts (so PriceText/Title/etc all exist)
    /// Handles whether or not to desplay the IAP and whether the IAP is enabled or disable at the start
    /// Is defaulted to the DefaultProduct because there is a slight chance that you need information about the IAPProducts which is only held
    /// in the DefaultProduct version
    /// SpecialOffer version is IAPButtonSpecialOffer
    /// FullScreen Offer version is IAPButtonFullScreenOffer
    /// </summary>
    [IAPProductMenu(typeof(DefaultProduct))]
    [RequireComponent(typeof(UIButton))]
    public class IAPButtonDefault : IAPButton
    {
        protected UIButton button;

        [Header("IAP Info")]
        public Text PriceText;
        public Text TitleText;
        public Text DescriptionText;
        public Image Image;
        public GameObject PriceFrame;
        public GameObject PurchasedCheck;

        protected override void Awake()
        {
            // The UIButton is fetched before base.Awake so code run from the base class can use
            // it.
            button = GetComponent<UIButton>();
            base.Awake();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (IAPProduct != null)
            {
                // Bought products start hidden or disabled as set by ProductPurchaseState.
                SetButtonState(!IAPProduct.IsPurchased);
                // Only subscribe if the product has not been purchased, otherwise there is no point in subscribing because
                // the default purchase event is already triggering
                if (!IAPProduct.IsPurchased)
                {
                    Singleton<IAPManager>.Instance.OnPurchase.AddListener(OnProductPurchase);
                }
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Removed without a check because removing a missing listener does nothing.
            Singleton<IAPManager>.Instance.OnPurchase.RemoveListener(OnProductPurchase);

        }

        public override void SetProduct(string id)
        {
            base.SetProduct(id);
            // An empty ID leaves the button unfilled; base.SetProduct still runs first.
            if (id == string.Empty) return;
            SetButtonInfo();
        }

        public override void SetProduct(IAPProduct product)
        {
            base.SetProduct(product);
            if (product == null) return;
            SetButtonInfo();
        }

        protected virtual void SetButtonInfo()
        {
            // A direct cast throws on a non-DefaultProduct, so the check below only catches null.
            var productInfo = (DefaultProduct)IAPProduct;

            if (productInfo == null)
            {
                return;
            }

            productInfo.GetProductMetadata(SetProductInfo);

            if (Image != null && productInfo.Sprite != null)
            {
                Image.sprite = productInfo.Sprite;
            }
        }

        /// <summary>
        /// Unassigned text fields are skipped so one script serves layouts without every label.
        /// </summary>
        public virtual void SetProductInfo(ProductMetadata metadata)
        {
            if (PriceText != null)
            {
                PriceText.text = metadata.localizedPriceString;
            }
            if (TitleText != null)
            {
                TitleText.text = metadata.localizedTitle;
            }
            if (DescriptionText != null)
            {
                DescriptionText.text = metadata.localizedDescription;
            }
        }

        /// <summary>
        /// Reapplies the state from the purchase flag, so a bought product is hidden or disabled as
        /// configured.
        /// </summary>
        public override void ProductPurchase()
        {
            if (IAPProduct != null)
            {
                SetButtonState(!IAPProduct.IsPurchased);
            }
        }

        /// <summary>
        /// Overrides the default SetButtonState because if this IAP has been purchased then it shouldn't be displayed/interactable
        /// Is used for animations and special things, but currently just turns off or on with no animations
        /// </summary>
        /// <param name="value">Should it be on or off</param>
        public override void SetButtonState(bool value)
        {
            switch (ProductPurchaseState)
            {
                case ButtonState.DisableObject:
                    button.Interactable = value;
                    gameObject.SetActive(value);
                    break;
                case ButtonState.DisableInteractable:
                    button.Interactable = value;
                    break;
                // With None the button stays usable and only swaps the price frame for the
                // purchased tick.
                case ButtonState.None:
                    if (PriceFrame != null)
                    {
                        PriceFrame.SetActive(value);
                    }
                    if (PurchasedCheck != null)
                    {
                        PurchasedCheck.SetActive(!value);
                    }
                    break;
            }

            // Listening stops once disabled, so a bought product does not react to later
            // purchases.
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
