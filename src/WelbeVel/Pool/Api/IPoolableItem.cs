using System;
using UnityEngine;

namespace WelbeVel.Pool.Api
{
    /// <summary>
    /// More methods are added in addition to Get and Set Methods, Ready, Enable, Disable and ResetState.
    /// </summary>
    public interface IPoolableItem
    {
        // Event used when the IPoolableItem has been instantiated in the game world and all components has loaded.
        event Action OnReady;


        // The GameObject of the IPoolableItem.
        GameObject GameObject { get; }


        // The trasform of the IPoolableItem.
        Transform Transform { get; }


        // The pool of the IPoolableItem.
        IPool Pool { get; }


        // Determines whether this instance is automatic (handle when you are done) .
        bool IsAutomatic { get; }


        // Determines whether this instance is enabled.
        bool IsEnabled { get; }

        /// <summary>
        /// Determines whether this instance is alive.
        /// </summary>
        /// <description>
        /// It will return false, if the GameObject is not enabled.
        /// </description>
        /// <returns><c>true</c> if this instance is alive; otherwise, <c>false</c>.</returns>
        bool IsAlive { get; }


        /////////////////////////// Methods.///////////////////////////

        /// <summary>
        /// Sets whether the IPoolableItem is handled automatically, and the pool it belongs to.
        /// </summary>
        void SetAutomaticState ( bool state, IPool pool );

        /// <summary>
        /// Reset IPoolableItem state to "position-less" values, use Set Position, TraceBack etc. if not spawning from pool.
        /// </summary>
        void ResetState ();

        // Enable IPoolableItem.
        void Enable ();

        // Disable IPoolableItem.
        void Disable ();


        /// <summary>
        /// Ready this instance.
        /// </summary>
        /// <description>
        /// Called when the IPoolableItem has been instantiated in
        /// the game world and all components has loaded.
        /// </description>
        void Ready();
    }
}
