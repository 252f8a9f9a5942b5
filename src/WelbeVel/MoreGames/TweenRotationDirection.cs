using UnityEngine;

namespace WelbeVel.MoreGames
{
    /// <summary>
    /// Clockwise, CounterClockwise.
    /// </summary>
    public enum TweenRotationDirection
    {
        /// <summary>
        /// Clockwise is zero, the default of an unset field.
        /// </summary>
        Clockwise,
        CounterClockwise
    }
}
