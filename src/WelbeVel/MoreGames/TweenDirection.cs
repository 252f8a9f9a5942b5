using UnityEngine;

namespace WelbeVel.MoreGames
{
    /// <summary>
    /// Left, Right, Up, Down, None.
    /// </summary>
    public enum TweenDirection
    {
        /// <summary>
        /// The values are powers of two, so they can be combined with OR. For example, Left|Up is
        /// 5.
        /// </summary>
        None = 0,
        Left = 1,
        Right = 2,
        Up = 4,
        Down = 8
    }
}
