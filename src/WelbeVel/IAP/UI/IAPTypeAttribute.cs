using UnityEngine;

namespace WelbeVel.IAP.UI
{
    /// <summary>
    /// Marks a string field (or array) that holds IAPProduct type names, as IAPLoadUIPrefabs.Types.
    /// </summary>
    public class IAPTypeAttribute : PropertyAttribute
    {
    }
}
