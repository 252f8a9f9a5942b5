using UnityEngine;

namespace FluffyUnderware.Curvy.Generator
{
    /// <summary>
    /// Defines a resource collection
    /// </summary>
    public interface ICGResourceCollection
    {
        /// <summary>
        /// Number of resource instances
        /// </summary>
        int Count { get; }
        /// <summary>
        /// Resource instances as a Component array
        /// </summary>
        Component[] ItemsArray { get; }
    }
}
