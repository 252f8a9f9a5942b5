using System;
using System.Xml.Serialization;
using WelbeVel.IAP.Products;
using WelbeVel.IAP.UI;

namespace WelbeVel.IAP.SpecialOffers
{
    /// <summary>
    /// An offer that a remote config key switches on; CountDownTime is its end in UTC ticks. Only
    /// the key, product ID and end time are saved; the product is looked up again.
    /// </summary>
    [Serializable]
    public class RemoteConfigOfferData
    {
        public string RemoteConfigKey;
        [IAPProductsName]
        public string ProductID;
        public long CountDownTime;

        [XmlIgnore, NonSerialized]
        public IAPProduct IAPProduct;
    }
}
