using UnityEngine;

namespace WelbeVel.IAP
{
    /// <summary> 
    /// Low, Mid, High.
    /// </summary>
    public enum SpenderType
    {
        /// <summary>
        /// The values rise with spend, so Low &lt; Mid &lt; High holds in comparisons.
        /// </summary>
        Low,
        Mid,
        High
    }
}
