using System;

namespace WelbeVel.IAP.UI
{
    /// <summary>
    /// Names the product type an IAP button class shows; SpecialOffers true when it lists special
    /// offers (SpecialOfferBase) instead of products.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class IAPProductMenuAttribute : Attribute
    {
        public readonly Type ProductType;
        public readonly bool SpecialOffers;

        public IAPProductMenuAttribute(Type productType, bool specialOffers = false)
        {
            ProductType = productType;
            SpecialOffers = specialOffers;
        }
    }
}
