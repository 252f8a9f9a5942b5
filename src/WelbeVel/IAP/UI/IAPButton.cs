using UnityEngine;
using UnityEngine.EventSystems;
using WelbeVel.IAP.Products;

namespace WelbeVel.IAP.UI
{
    /// <summary>
    /// Base of the store buttons: holds the product named by ProductId, buys it through IAPManager
    /// when tapped, and hides or locks itself by ProductPurchaseState once it is purchased.
    /// </summary>
    public abstract class IAPButton : MonoBehaviour, IPointerClickHandler
    {
        public enum ButtonState
        {
            None,
            DisableInteractable,
            DisableObject
        }

        [IAPProductsName]
        public string ProductId = string.Empty;
        public ButtonState ProductPurchaseState = ButtonState.DisableObject;

        public IAPProduct IAPProduct { get; protected set; }

        protected virtual void Awake()
        {
        }

        /// <summary>
        /// A button placed with a ProductId and no product set yet loads it here.
        /// </summary>
        protected virtual void Start()
        {
            if (IAPProduct == null && !string.IsNullOrEmpty(ProductId))
            {
                SetProduct(ProductId);
            }
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        public virtual void OnDestroy()
        {
        }

        public virtual void SetProduct(string id)
        {
            ProductId = id ?? string.Empty;
            IAPProduct = string.IsNullOrEmpty(id) ? null : Singleton<IAPManager>.Instance.GetProduct(id);
        }

        public virtual void SetProduct(IAPProduct product)
        {
            IAPProduct = product;
            ProductId = product != null ? product.ID : string.Empty;
        }

        /// <summary>
        /// value false means purchased: DisableObject hides the button, the other states leave it
        /// to the subclass.
        /// </summary>
        public virtual void SetButtonState(bool value)
        {
            if (ProductPurchaseState == ButtonState.DisableObject)
            {
                gameObject.SetActive(value);
            }
        }

        public virtual void ProductPurchase()
        {
            if (IAPProduct != null)
            {
                SetButtonState(!IAPProduct.IsPurchased);
            }
        }

        /// <summary>
        /// Listener for IAPManager.OnPurchase: reacts only to this button's own product.
        /// </summary>
        protected virtual void OnProductPurchase(IAPProduct product)
        {
            if (product != null && product == IAPProduct)
            {
                ProductPurchase();
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IAPProduct != null)
            {
                Singleton<IAPManager>.Instance.BuyProduct(IAPProduct);
            }
            else if (!string.IsNullOrEmpty(ProductId))
            {
                Singleton<IAPManager>.Instance.BuyProduct(ProductId);
            }
        }
    }
}
