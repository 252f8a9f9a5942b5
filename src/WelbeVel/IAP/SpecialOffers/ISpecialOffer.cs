using UnityEngine;

namespace WelbeVel.IAP.SpecialOffers
{
    /// <summary>
    /// Interface for the special offer class.
    /// </summary>
    public interface ISpecialOffer
    {

        // Discount amount
        float Discount { get; }
    }
}
