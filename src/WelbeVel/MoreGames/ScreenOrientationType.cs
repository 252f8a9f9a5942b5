using UnityEngine;

namespace WelbeVel.MoreGames
{
    /// <summary>
    /// Landscape, Portrait
    /// </summary>
    public enum ScreenOrientationType
    {
        /// <summary>
        /// Landscape is zero, the default of an unset field.
        /// </summary>
        Landscape,
        Portrait
    }
}
