using WelbeVel.IAP.Products;

namespace WelbeVel.IAP.SpecialOffers
{
    /// <summary>
    /// Answers whether a product is the live offer of any special offer IAPManager runs.
    /// </summary>
    public static class GlobalSpecialOffers
    {
        public static bool IsActive(string productId)
        {
            if (string.IsNullOrEmpty(productId)) return false;
            SpecialOfferBase[] offers = Singleton<IAPManager>.Instance.GetSpecialOffers();
            if (offers == null) return false;

            foreach (SpecialOfferBase offer in offers)
            {
                if (offer == null || !offer.IsSpecialOffer) continue;
                IAPProduct product = offer.GetProduct();
                if (product != null && product.ID == productId) return true;
            }
            return false;
        }
    }
}
