using UnityEngine;

namespace FluffyUnderware.DevTools
{
    /// <summary>
    /// Interface for poolable GameObjects
    /// </summary>
    public interface IPoolable
    {
        /// <summary>
        /// Called before entering the pool
        /// </summary>
        void OnBeforePush();
        /// <summary>
        /// Called after leaving the pool
        /// </summary>
        void OnAfterPop();
    }
}
