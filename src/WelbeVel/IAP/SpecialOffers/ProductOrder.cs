using System;
using UnityEngine;

namespace WelbeVel.IAP.SpecialOffers
{
    /// <summary>
    /// InOrder,
    /// Random,
    /// </summary>
    public enum ProductOrder
    {
        /// <summary>
        /// InOrder is zero, so an unset field is InOrder.
        /// </summary>
        InOrder,
        Random
    }
}
