using WelbeVel.IAP.UI;
using WelbeVel.IAP.Products;
using System.Collections.Generic;

namespace WelbeVel.IAP.SpecialOffers.UI
{
    [IAPProductMenu(typeof(SpecialOfferBase), true)]
    public class IAPButtonRandomSpecialOffer : IAPButtonCurrentSpecialOffer
    {
        /// <summary>
        /// Index of the last pick, starting at 0, so the first pick with several offers is never
        /// index 0.
        /// </summary>
        int lastOffer;

        protected override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Each enable chooses a new unpurchased offer, replacing the one from before.
        /// </summary>
        protected override void SetSpecialOffer()
        {
            // Build list of available i.e. unpurchased special offers
            var availableSpecialOffers = new List<SpecialOfferBase>();

            // Check special offers, see if un-bought, if so, add to the list
            foreach(var offer in Singleton<IAPManager>.Instance.GetSpecialOffers())
            {
                if (offer == null) continue;
                var iap = offer.GetProduct();
                if (iap == null) continue;
                if (!iap.IsPurchased)
                {
                    availableSpecialOffers.Add(offer);
                }
            }

            // If there's at least one offer avaiable, chose offer randomly
            if (availableSpecialOffers.Count > 0)
            {
                int offer = 0;
                offer = UnityEngine.Random.Range(0, availableSpecialOffers.Count);
                // With two or more offers the loop rerolls until the index differs from the last
                // one; with one offer it is used every time.
                if(availableSpecialOffers.Count > 1)
                {
                    while(offer == lastOffer)
                    {
                        offer = UnityEngine.Random.Range(0, availableSpecialOffers.Count);
                    }
                    lastOffer = offer;
                }
                // When nothing is available specialOfferBase keeps its previous offer, which is
                // shown again below.
                specialOfferBase = availableSpecialOffers[offer];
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

        /// <summary>
        /// Base OnDisable already unsubscribes; the second removal does nothing.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();

            // For safety if object gets destroyed the special offer returns the last event subscriber as null
            if (specialOfferBase != null)
            {
                specialOfferBase.OnNewOffer -= SetButtonInformation;
            }
        }
    }
}
