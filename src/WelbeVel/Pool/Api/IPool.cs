using UnityEngine;

namespace WelbeVel.Pool.Api
{
    /// <summary>
    /// In addition to Get and Set properties, these methods are provided: Instantiation, Pop, Push.
    /// </summary>
    public interface IPool
    {
        // Count of alive IPoolableItem
        int Count { get; }


        /// <summary>
        /// Instantiation the specified prefab, capacity and resizable.
        /// </summary>
        /// <param name="prefab">Prefab.</param>
        /// <param name="capacity">Capacity.</param>
        /// <param name="resizable">If set to <c>true</c> resizable.</param>
        void Instantiation ( IPoolableItem prefab, int capacity, bool resizable );


        // Instantiates the IPoolableItem's in the amount of defined by capacity.
        void Instantiation ( IPoolableItem prefab, int capacity, bool resizable, bool debugState );


        // Instantiates the IPoolableItem's in the amount of defined by capacity,
        // setting the active boolean to the value of the new field
        // and the parent of the newly instantiated IPoolableItem's will be the pool,
        // if usePoolAsParent is set to true
        // instead of any specific if false.
        void Instantiation ( IPoolableItem prefab, int capacity, bool resizable, bool usePoolAsParent, bool debugState );


        // Sets debug state in the specified debugState. Will also automaticly instantiate pool.
        void SetDebug ( bool debugState );


        // Get an IPoolableItem.
        IPoolableItem Pop ();


        // Get an IPoolableItem and specify if it should handle when you are done
        IPoolableItem Pop ( bool handleAutomatic );


        // Get and Set Position of the IPoolableItem
        IPoolableItem Pop ( Vector3 position );


        // Get and Set Position of the IPoolableItem and specify if it shoudl handle when you are done.
        IPoolableItem Pop ( Vector3 position, bool handleAutomatic );


        // Get and Set Position and Rotation/orientation of the IPoolableItem.
        IPoolableItem Pop ( Vector3 position, Quaternion rotation );


        // Get and Set Position and Rotation/orientation of the IPoolableItem and specify if it shoudl handle when you are done.
        IPoolableItem Pop ( Vector3 position, Quaternion rotation, bool handleAutomatic );


        // Releases this IPoolableItem back into the pool.
        void Push ( IPoolableItem item );

    }
}
