using UnityEngine;
using WelbeVel.IAP.Products;

namespace WelbeVel.IAP.SpecialOffers
{
    /// <summary>
    /// Helpers of the special offer buttons and of SpecialOfferPlayerStats.
    /// </summary>
    public static class IAPUtility
    {
        /// <summary>
        /// The discount label of a product that is an ISpecialOffer with a discount, e.g. "50%".
        /// </summary>
        public static bool GetSpecialOfferDiscount(IAPProduct product, out string discount)
        {
            ISpecialOffer specialOffer = product as ISpecialOffer;
            if (specialOffer == null || specialOffer.Discount <= 0)
            {
                discount = string.Empty;
                return false;
            }

            discount = Mathf.RoundToInt(specialOffer.Discount) + "%";
            return true;
        }

        /// <summary>
        /// Google Play's spend percentile (0..1, negative when unknown) in thirds: Low, Mid, High.
        /// </summary>
        public static SpenderType GetSpenderTypePercentage(float spendPercentile)
        {
            if (spendPercentile >= 2f / 3f) return SpenderType.High;
            if (spendPercentile >= 1f / 3f) return SpenderType.Mid;
            return SpenderType.Low;
        }
    }
}
