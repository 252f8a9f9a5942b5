/*
 * Keeps at most one special offer, driven by remote config. Each configured key gets a validation
 * callback, and when one fires it activates that offer if none is held, with a countdown that ends
 * at 23:59:59 of the current UTC day. The held offer is persisted through SecurePlayerPrefs under
 * ID plus a fixed suffix and reloaded at the start of Initialize. It is dropped, with an analytics
 * event, once its end tick passes, whether that is seen in Initialize or in a later Update. Newly
 * activated and still-valid restored offers are announced through CallNewOfferEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Analytics;
using WelbeVel.IAP.Products;
using WelbeVel.RemoteConfig;
using WelbeVel.Serialize;

namespace WelbeVel.IAP.SpecialOffers
{
    public class RemoteConfigOffer : SpecialOfferBase
    {
        /// <summary>
        /// The one active offer, or null. IsSpecialOffer, GetEndTime, GetCountDownTime and
        /// GetProduct all derive from it, and its CountDownTime holds the end moment as DateTime
        /// ticks.
        /// </summary>
        protected RemoteConfigOfferData remoteConfigData;

        /// <summary>
        /// Candidate offers. Each entry's RemoteConfigKey is watched in Initialize, and the first
        /// entry whose callback fires while no offer is held becomes remoteConfigData.
        /// </summary>
        public List<RemoteConfigOfferData> RemoteConfigOffers = new List<RemoteConfigOfferData>();

        public override bool IsSpecialOffer
        {
            get
            {
                return remoteConfigData != null;
            }
            // The value is derived from remoteConfigData, so assigning it has no effect.
            protected set
            {
            }
        }

        public override void Initialize()
        {
            // Load runs before the callbacks are registered and before the expiry check below. A
            // saved offer is therefore restored and checked first, and a later callback cannot
            // replace it while it is still held.
            Load();

            //Init config values
            int Length = RemoteConfigOffers.Count;
            for (int i = 0; i < Length; i++)
            {
                int tempI = i;//Had to up value so that it was not overwritten in the func
                RemoteConfigObject remoteConfigObject = new RemoteConfigObject();
                remoteConfigObject.Key = RemoteConfigOffers[i].RemoteConfigKey;
                // The callback ignores the validated value; its firing alone is what activates the
                // entry at tempI.
                remoteConfigObject.OnValidate((value) =>
                {
                    RemoteConfigOfferActive(RemoteConfigOffers[tempI]);
                }, null);
            }

            //Check if we have a IAP OFFER
            //and validate it if it has not expired
            if (remoteConfigData != null)
            {
                DateTime today = DateTime.UtcNow;
                // Remaining time in ticks; zero or less means the end moment has passed. Example:
                // an offer saved with an end of 23:59:59 yesterday gives a negative value today
                // and is discarded.
                long Endtime = (remoteConfigData.CountDownTime - today.Ticks);

                if (Endtime <= 0)
                {
                    //Expired
                    AnalyticsManager.CreateEvent("Purchases", "Special Offer " + remoteConfigData.ProductID + " has expired");
                    remoteConfigData = null;
                }
                else
                {
                    // The still-valid offer loaded from storage is announced so listeners learn
                    // about it.
                    CallNewOfferEvent(this, true);
                }
            }
        }

        public override void Update()
        {
            base.Update();

            if (remoteConfigData != null)
            {
                //Check timer only if we have a IAP OFFER
                //remove IAP OFFER if it has expired!
                DateTime today = DateTime.UtcNow;
                // Same expiry test as in Initialize, repeated on each Update. Here expiry raises
                // no OnNewOffer event; IsSpecialOffer simply turns false.
                long Endtime = (remoteConfigData.CountDownTime - today.Ticks);
                if (Endtime <= 0)
                {
                    AnalyticsManager.CreateEvent("Purchases", "Special Offer " + remoteConfigData.ProductID + " has expired");
                    remoteConfigData = null;
                }
            }
        }

        private void RemoteConfigOfferActive(RemoteConfigOfferData offer)
        {
            Debug.Log("Remote config offer is active: " + offer.ProductID);

            //Only accept remote config IAP OFFER if we dont have one
            if (remoteConfigData == null)
            {
                // An offer that arrives while another is held is only logged above and is
                // otherwise ignored.
                remoteConfigData = offer;

                DateTime today = DateTime.UtcNow;
                // The countdown ends at the last second of today's UTC date rather than a fixed
                // length after activation. Activated at 10:00 UTC it runs about 14 hours; at 23:00
                // it runs about one hour.
                DateTime endCountdownTime = new DateTime(today.Year, today.Month, today.Day, 23, 59, 59);

                remoteConfigData.CountDownTime = endCountdownTime.Ticks;
                // The product is resolved by ProductID now so that GetProduct can return it
                // without another lookup.
                remoteConfigData.IAPProduct = Singleton<IAPManager>.Instance.GetProduct(remoteConfigData.ProductID);
                CallNewOfferEvent(this, true);
                // Saved at once so that Load can restore the activation.
                Save();
            }
        }

        public override DateTime GetEndTime()
        {
            if (remoteConfigData != null)
            {
                // Rebuilds the end moment from the stored ticks. With no offer, the default
                // DateTime is returned.
                return new DateTime(remoteConfigData.CountDownTime);
            }

            return new DateTime();
        }

        public virtual TimeSpan GetCountDownTime()
        {
            if (remoteConfigData != null)
            {
                DateTime endCountdownTime = new DateTime(remoteConfigData.CountDownTime);
                // Example: an end of 23:59:59 and a current time of 20:00:00 give 03:59:59.
                TimeSpan countDownTime = endCountdownTime.Subtract(DateTime.UtcNow);
                if (countDownTime.Ticks < 0)
                {
                    //This should not happen since
                    //update will remove value when its expired!
                    return new TimeSpan();
                }
                else
                {
                    return countDownTime;
                }
            }

            // With no offer the result is a zero span, the same as for an offer that has run out.
            return new TimeSpan();
        }

        public override IAPProduct GetProduct()
        {
            if (remoteConfigData != null)
                return remoteConfigData.IAPProduct;
            return null;
        }

        public void Save()
        {
            // Stored as XML text. The key combines the asset ID with a fixed suffix, so assets
            // with different IDs keep separate saves.
            SecurePlayerPrefs.SetString(ID + "RemoteConfigSpecialOffer", SerializeToString.XmlSerializeToString(remoteConfigData));
            Debug.Log("Save called");
        }

        public void Load()
        {
            // Reads the same key that Save writes, and the stored offer replaces remoteConfigData
            // as a whole.
            remoteConfigData = SerializeToString.XmlDeserializeFromString<RemoteConfigOfferData>(SecurePlayerPrefs.GetString(ID + "RemoteConfigSpecialOffer", string.Empty));
            Debug.Log("Load called");
        }
    }
}
