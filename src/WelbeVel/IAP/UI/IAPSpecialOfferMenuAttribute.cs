using UnityEngine;

namespace WelbeVel.IAP.UI
{
    /// <summary>
    /// Marks a string field that holds a special offer ID (SpecialOfferBase.ID).
    /// </summary>
    public class IAPSpecialOfferMenuAttribute : PropertyAttribute
    {
    }
}
