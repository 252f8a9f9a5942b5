/*
 * Chooses a timed special offer from a tier picked by the player's Google Play Games spend
 * percentile, and keeps a queue of upcoming offers scheduled end to end. Initialize loads the
 * saved queue and asks for player stats once the player is signed in. When stats arrive, and on
 * every Update, RefreshOffer replaces the current offer only when it is missing, purchased or past
 * its end. Offers created to start more than five minutes ahead get a local push notification. The
 * queue and the InOrder position are written to PlayerPrefs after each refresh that changes the
 * offer, and listeners hear each outcome through OnNewOffer.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.IAP.Products;
using WelbeVel.IAP.UI;
using WelbeVel.Serialize;
using WelbeVel.SocialPlatforms;

namespace WelbeVel.IAP.SpecialOffers
{
    public class SpecialOfferPlayerStats : SpecialOfferBase
    {
        [Serializable]
        public class IAPOffer
        {
            [IAPProductsName]
            public string Name;
            /// <summary>
            /// Length of the offer window. CreateNewProduct turns it into TimeLength ticks; the
            /// default is 5 hours.
            /// </summary>
            public int CountDownHours = 5;
        }

        [Serializable]
        public class OfferSaveData
        {
            public List<SpecialOfferData> PendingOfferData = new List<SpecialOfferData>();
            /// <summary>
            /// Index of the last offer picked from the candidate array. Starting at -1 makes the
            /// first InOrder pick index 0.
            /// </summary>
            public int OrderCount = -1;
        }

        public ProductOrder ProductOrder;

        public IAPOffer[] IAPOffersHigh;
        public IAPOffer[] IAPOffersMid;
        public IAPOffer[] IAPOffersLow;

        /// <summary>
        /// Upper bound that RefreshOffer uses when topping up the pending queue.
        /// </summary>
        public int MaxCachedOffers = 10;

        protected SpecialOfferData _currentOfferData;
        protected OfferSaveData _offerSaveData;

        protected IAPProduct _currentIAPProduct;

        /// <summary>
        /// Set once no offer could be created. From then on RefreshOffer returns at once for the
        /// rest of this object's life, since the flag is not saved.
        /// </summary>
        protected bool _outOfSpecialOffers = false;

        protected PlayerStats _playerStats = null;
        /// <summary>
        /// False until stats first arrive, so that the first arrival forces a new offer.
        /// </summary>
        protected bool _initialisedPlayerStars = false;

        public override bool IsSpecialOffer
        {
            get
            {
                return _currentIAPProduct != null;
            }
            protected set
            {
            }
        }

        public override void Initialize()
        {
            Load();
            GetStats();
            // Covers a sign-in that happens after Initialize; GetStats is then tried again.
            SocialManager.OnAuthenticated += OnAuthenticated;
        }

        protected void GetStats()
        {
            //---------------------------------------
            //Check players spendPercentile
            if (SocialManager.Authenticated)
            {
                // Stats are fetched only once; after _playerStats is set, later sign-ins do
                // nothing here.
                if (_playerStats == null)
                {
                    PlayGamesLocalUser user = Social.localUser as PlayGamesLocalUser;

                    if (user != null)
                    {
                        user.GetStats((CommonStatusCodes rc, PlayerStats stats) =>
                        {
                            // Codes at or below Success are accepted. Any other code leaves
                            // _playerStats null, so RefreshOffer keeps using its Low-tier
                            // fallback.
                            if (rc <= CommonStatusCodes.Success)
                            {
                                _playerStats = stats;
                                // Forces a fresh pick only the first time, which replaces any
                                // offer made with the Low fallback before stats were known.
                                RefreshOffer(!_initialisedPlayerStars);
                                _initialisedPlayerStars = true;
                            }
                        });
                    }
                }
            }
        }

        protected void OnAuthenticated(bool Loggedin)
        {
            if (Loggedin)
                GetStats();
        }

        /// <summary>
        /// Restores the queue and the order position. A null result falls back to a new
        /// OfferSaveData with an empty queue and an OrderCount of -1.
        /// </summary>
        protected void Load()
        {
            //Load saved offer
            _offerSaveData = SerializeToString.XmlDeserializeFromString<OfferSaveData>(PlayerPrefs.GetString(ID + "_SpecialOfferPlayerStats", string.Empty)) ?? new OfferSaveData();

            //Load IAP product offer
            if (_currentIAPProduct != null)
            {
                Singleton<IAPManager>.Instance.GetProduct(_currentIAPProduct.ID);
            }
        }

        protected void Save()
        {
            // The key is ID plus a fixed suffix, the same key that Load reads.
            PlayerPrefs.SetString(ID + "_SpecialOfferPlayerStats", SerializeToString.XmlSerializeToString(_offerSaveData));
        }

        protected IAPOffer[] GetIAPOffer(SpenderType spenderType)
        {
            IAPOffer[] IAPProductIDs = null;
            // A tier with no case here leaves the result null.
            switch (spenderType)
            {
                case SpenderType.High:
                    IAPProductIDs = IAPOffersHigh;
                    break;
                case SpenderType.Mid:
                    IAPProductIDs = IAPOffersMid;
                    break;
                case SpenderType.Low:
                    IAPProductIDs = IAPOffersLow;
                    break;
            }


            return IAPProductIDs;
        }

        protected IAPOffer[] GetIAPOfferFilter(int spenderType, bool ignoreCurrentOffser, int depth = 0)
        {
            // Highest tier index: the number of SpenderType names minus one.
            int enumLength = Enum.GetNames(typeof(SpenderType)).Length - 1;
            // PingPong folds any int into 0..enumLength, so stepping spenderType down past 0
            // climbs back up. With three names (enumLength 2), a start at 2 visits 2, 1, 0 and 1
            // before depth passes 2 and null is returned.
            IAPOffer[] IAPProductIDs = GetIAPOffer((SpenderType)Mathf.PingPong(spenderType, enumLength));
            IAPProductIDs = Array.FindAll(IAPProductIDs, (a) =>
            {
                // Keeps named, unpurchased products. Unless ignoreCurrentOffser is set, products
                // already active in GlobalSpecialOffers are skipped too.
                return ((ignoreCurrentOffser || !GlobalSpecialOffers.IsActive(a.Name)) && !IsProductPurchased(a.Name) && !string.IsNullOrEmpty(a.Name));
            });

            if (IAPProductIDs == null || IAPProductIDs.Length == 0)
            {
                if (depth > enumLength)
                {
                    return null;
                }

                depth++;
                spenderType--;

                return GetIAPOfferFilter(spenderType, ignoreCurrentOffser, depth);
            }

            return IAPProductIDs;
        }

        protected SpecialOfferData CreateNewProduct(SpenderType spenderType, DateTime StartTime, ProductOrder productOrder, bool ignoreCurrentOffser = false)
        {
            IAPOffer[] IAPProductsTypes = GetIAPOfferFilter((int)spenderType, ignoreCurrentOffser);

            if (IAPProductsTypes == null || IAPProductsTypes.Length == 0)
            {
                return null;
            }

            switch (ProductOrder)
            {
                case ProductOrder.InOrder:
                    // Cycles through the candidates: an OrderCount of 2 with three candidates
                    // wraps to 0. If the candidate count has shrunk, Repeat still keeps the index
                    // in range.
                    _offerSaveData.OrderCount = (int)Mathf.Repeat(_offerSaveData.OrderCount + 1, IAPProductsTypes.Length);
                    break;
                case ProductOrder.Random:
                    // Range with int bounds excludes the upper bound, so the Min is only a guard.
                    // The pick is stored in OrderCount like the InOrder one.
                    _offerSaveData.OrderCount = Mathf.Min(UnityEngine.Random.Range(0, IAPProductsTypes.Length), IAPProductsTypes.Length - 1);
                    break;
            }

            IAPOffer iapOffer = IAPProductsTypes[_offerSaveData.OrderCount];

            SpecialOfferData offerData = new SpecialOfferData();
            offerData.Id = iapOffer.Name;
            offerData.StartTime = StartTime.Ticks;
            offerData.TimeLength = TimeSpan.FromHours(iapOffer.CountDownHours).Ticks;

            // True only when StartTime is more than five minutes ahead of now, which means queued
            // offers rather than ones starting immediately. Those get a local notification timed
            // for StartTime.
            if ((DateTime.UtcNow.AddMinutes(5) - StartTime).Ticks < 0)
            {
                DefaultProduct defaultProduct = Singleton<IAPManager>.Instance.GetProduct<DefaultProduct>(iapOffer.Name);

                if (defaultProduct != null)
                {
                    ISpecialOffer specialOffer = defaultProduct as ISpecialOffer;
                    // The text includes the discount when the product implements ISpecialOffer.
                    string message = specialOffer != null ? defaultProduct.Titel + " on sale " + specialOffer.Discount + "% Off, Check it out now!!" : defaultProduct.Titel + " on sale, Check it out now!!";

                    // The returned id is kept on the offer data, so it is saved with the queue.
                    offerData.PushNotificationId = Notification.PushNotification.ScheduleLocalNotification(message, StartTime - DateTime.UtcNow, defaultProduct.pushNotificationIcon, false);
                }
            }

            return offerData;
        }

        public virtual void RefreshOffer(bool forceNewOffer = false)
        {
            if (_outOfSpecialOffers)
                return;

            // Acts only when a refresh is forced, there is no current offer or product, the
            // product was bought, or the offer's end has passed. Otherwise each Update falls
            // through at once.
            if (forceNewOffer || _currentIAPProduct == null || _currentOfferData == null || _currentIAPProduct.IsPurchased || (_currentOfferData != null && (_currentOfferData.GetEndTime().Ticks - DateTime.UtcNow.Ticks) < 0))
            {
                if (_playerStats != null)
                {
                    // The tier comes from the Play Games spend percentile via IAPUtility.
                    SpenderType spenderType = IAPUtility.GetSpenderTypePercentage(_playerStats.SpendPercentile);

                    // Cleared so that the scan below can take the first Ready pending offer.
                    _currentOfferData = null;

                    _offerSaveData.PendingOfferData = _offerSaveData.PendingOfferData ?? new List<SpecialOfferData>();

                    for (int i = 0; i < _offerSaveData.PendingOfferData.Count; i++)
                    {
                        var offerData = _offerSaveData.PendingOfferData[i];
                        if (offerData == null || offerData.IsValid() == ValidType.Expired)
                        {
                            // i-- cancels the loop's increment, so the element that shifts into
                            // slot i is not skipped.
                            _offerSaveData.PendingOfferData.RemoveAt(i--);
                        }
                        else if (_currentOfferData == null && offerData.IsValid() == ValidType.Ready)
                        {
                            _currentOfferData = offerData;
                        }
                    }

                    // New queue entries start where the current offer ends, or now if none was
                    // found, so offers follow each other without gaps.
                    var endOffsetTime = _currentOfferData != null ? _currentOfferData.GetEndTime() : DateTime.UtcNow;

                    // Tops up from the current count. With 3 pending and MaxCachedOffers at 10, i
                    // runs from 2 to 9, adding up to 8 offers; the loop stops early once
                    // CreateNewProduct finds no candidate.
                    for (int i = _offerSaveData.PendingOfferData.Count - 1; i < MaxCachedOffers; i++)
                    {
                        // Passing true for ignoreCurrentOffser lets queued offers reuse products
                        // already active in GlobalSpecialOffers.
                        var offer = CreateNewProduct(spenderType, endOffsetTime, ProductOrder, true);
                        if (offer == null)
                            break;
                        
                        _offerSaveData.PendingOfferData.Add(offer);

                        // Each start is the previous start plus its length. Example: two 5-hour
                        // offers after an end at 12:00 start at 12:00 and 17:00.
                        endOffsetTime += new TimeSpan(offer.TimeLength);
                    }

                    // If no pending offer was Ready, a new offer starting now is made; it is not
                    // added to the queue.
                    _currentOfferData = _currentOfferData ?? CreateNewProduct(spenderType, DateTime.UtcNow, ProductOrder);
                }
                else
                {
                    //If player stats have not initialized yet, make a default one!
                    _currentOfferData = CreateNewProduct(SpenderType.Low, DateTime.UtcNow, ProductOrder);
                }


                if (_currentOfferData != null)
                {
                    _currentIAPProduct = Singleton<IAPManager>.Instance.GetProduct(_currentOfferData.Id);
                    // Reports true only if IAPManager returned a product for the offer's Id.
                    CallNewOfferEvent(this, _currentIAPProduct != null);
                    Save();
                }
                else
                {
                    CallNewOfferEvent(this, false);
                    Save();
                    // No tier had a candidate, so listeners are told there is no offer and
                    // refreshing stops.
                    _outOfSpecialOffers = true;
                }
            }
        }

        public override DateTime GetEndTime()
        {
            if (_currentOfferData != null)
                return _currentOfferData.GetEndTime();

            return new DateTime();
        }

        public override void Update()
        {
            // Runs on every call; RefreshOffer's own condition decides whether anything changes.
            RefreshOffer();
        }

        public override IAPProduct GetProduct()
        {
            return _currentIAPProduct;
        }
    }
}
