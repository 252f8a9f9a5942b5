/*
 * Base asset for special offers. It holds the offer ID and product lookup info and declares the
 * Initialize, Update, GetProduct and GetEndTime hooks that subclasses fill in. It also gives
 * subclasses a notification event and purchase checks. A static counter lets any code block
 * countdown-style offer displays for as long as it holds a block. Subclasses report offer changes
 * through CallNewOfferEvent, which reaches every handler added through OnNewOffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WelbeVel.IAP.Products;

namespace WelbeVel.IAP.SpecialOffers
{
    public abstract class SpecialOfferBase : ScriptableObject, IProduct
    {
        //The product information
        public string ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }
        /// <summary>
        /// Serialized backing field, so the ID set on the asset is kept; ID only wraps it.
        /// </summary>
        [SerializeField]
        protected string id;

        /// <summary>
        /// Not serialized, so it must be assigned at runtime before the purchase checks below,
        /// which call into it.
        /// </summary>
        [NonSerialized]
        public IAPInfo IAPInfo;

        public abstract bool IsSpecialOffer
        {
            get;
            protected set;
        }

        //Blocks any ads with countdown timers, like special of banner
        private static int offerBlockerCount = 0;
        /// <summary>
        /// The count is static, so one value is shared by all offers. Each AddOfferBlocker needs a
        /// matching RemoveOfferBlocker, and SpecialOffersBlocked stays true while any block
        /// remains; for example, two adds and one remove still block.
        /// </summary>
        public static void AddOfferBlocker()
        {
            offerBlockerCount++;
        }
        public static void RemoveOfferBlocker()
        {
            offerBlockerCount--;
        }
        public static bool SpecialOffersBlocked
        {
            get
            {
                return offerBlockerCount > 0;
            }
        }

        public delegate void OfferEventHandler(SpecialOfferBase specialOffer, bool isSpecialOffer);
        protected event OfferEventHandler onNewOffer;
        public event OfferEventHandler OnNewOffer
        {
            // check for duplicate subscriptions
            add
            {
                // Skips a handler already in the invocation list, so subscribing the same method
                // on the same target twice still gives one call per event.
                if ((onNewOffer == null || !onNewOffer.GetInvocationList().Contains(value)))
                    onNewOffer += value;
            }
            remove { onNewOffer -= value; }
        }

        protected bool IsProductPurchased(List<string> ProductIds)
        {
            // A null list counts as all purchased.
            if (ProductIds == null)
                return true;

            // Starts true and turns false at the first unpurchased product; the loop still visits
            // every item. Example: with a purchased and b not, the result is false. An empty list
            // gives true.
            bool hasProducts = true;

            foreach (var item in ProductIds)
            {
                if (!IsProductPurchased(item))
                {
                    if (hasProducts)
                    {
                        hasProducts = false;
                    }
                }
            }
            return hasProducts;
        }

        protected bool IsProductPurchased(string ProductId)
        {
            // A product unknown to IAPInfo counts as purchased, which keeps it out of candidate
            // lists that filter on this check.
            IAPProduct product = IAPInfo.GetIAPProduct(ProductId);
            if (product == null)
                return true;

            return product.IsPurchased;
        }

        protected void CallNewOfferEvent(SpecialOfferBase specialOffer, bool isSpecialOffer)
        {
            if (onNewOffer != null)
                onNewOffer(specialOffer, isSpecialOffer);
        }

        public abstract void Initialize();
        public virtual void Update() { }
        public virtual DateTime GetEndTime()
        {
            return new DateTime();
        }

        public abstract IAPProduct GetProduct();

        public IAPProduct GetProduct<T>() where T : IAPProduct
        {
            // Casts the subclass's product to T. A product of another type throws
            // InvalidCastException, and null passes through.
            return (T)GetProduct();
        }
        
    }
}
