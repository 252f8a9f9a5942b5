using UnityEngine;

namespace WelbeVel.IAP.UI
{
    /// <summary>
    /// Marks a string field that holds an IAPProduct ID; the inspector offers the known product IDs.
    /// </summary>
    public class IAPProductsNameAttribute : PropertyAttribute
    {
    }
}
