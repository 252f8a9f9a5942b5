using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace WelbeVel.IAP.Products
{
    /// <summary>
    /// A store product asset listed in IAPInfo. IAPManager hands it the store's Product and calls
    /// OnProductPurchase once a purchase has gone through (or the game grants it); the subclass's
    /// ProductPurchase gives the content.
    /// </summary>
    public abstract class IAPProduct : ScriptableObject, IProduct
    {
        [SerializeField]
        protected string id;
        /// <summary>
        /// The store's product ID; empty means the same as ID.
        /// </summary>
        [SerializeField]
        protected string globalPlatformId;

        public ProductType productType = ProductType.Consumable;
        public PlatformId[] platformIds = new PlatformId[0];
        public string ProductGroup = string.Empty;

        /// <summary>
        /// Set by IAPManager when the store knows this product; null before that.
        /// </summary>
        [NonSerialized]
        public Product product;

        public event Action OnPurchase;
        public event Action OnPurchaseFailed;

        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        public string GlobalPlatformId
        {
            get { return string.IsNullOrEmpty(globalPlatformId) ? id : globalPlatformId; }
        }

        /// <summary>
        /// True once a non-consumable or subscription has been bought or granted; a consumable can
        /// be bought again and so never counts as purchased.
        /// </summary>
        public bool IsPurchased
        {
            get { return productType != ProductType.Consumable && SecurePlayerPrefs.IsPurchased(id); }
        }

        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Records the purchase (kept by SecurePlayerPrefs even through a new game), gives the
        /// content, then tells the listeners.
        /// </summary>
        public void OnProductPurchase()
        {
            if (productType != ProductType.Consumable)
            {
                SecurePlayerPrefs.SetPurchase(id);
            }

            ProductPurchase();

            if (OnPurchase != null)
            {
                OnPurchase();
            }
        }

        public void OnFailPurchaseProductEvent(string errorMessage)
        {
            if (OnPurchaseFailed != null)
            {
                OnPurchaseFailed();
            }
        }

        public abstract void GetProductMetadata(Action<ProductMetadata> callback);

        protected abstract void ProductPurchase();
    }
}
