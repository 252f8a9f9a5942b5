using UnityEngine;

namespace WelbeVel.IAP
{
    /// <summary>
    /// The different suppored platforms, in this project.
    /// </summary>
    public enum Platform
    {
        /// <summary>
        /// Android is zero, the default of an unset Platform field.
        /// </summary>
        Android,
        Iphone,
        WindowsPhone
    }
}
