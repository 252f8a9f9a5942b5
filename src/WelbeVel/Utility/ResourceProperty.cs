/*
 * Holds a Resources path and loads the asset as T through UtilityFunctions.GetAsset on the first
 * read of Value, then keeps that result; Property and the implicit conversion to T both read
 * Value.
 */
using System;
using UnityEngine;

namespace WelbeVel.Utility
{
    /// <summary>
    /// A resource named by its Resources path and loaded as T on first use.
    /// </summary>
    [Serializable]
    public class ResourceProperty<T> where T : UnityEngine.Object
    {
        public string Path;

        [NonSerialized]
        private T _value;
        [NonSerialized]
        private bool _loaded;

        public T Value
        {
            get
            {
                // The separate flag keeps a null result from being loaded again on every read, and
                // a Path changed after the first read is not loaded.
                if (!_loaded)
                {
                    _value = UtilityFunctions.GetAsset<T>(Path);
                    _loaded = true;
                }
                return _value;
            }
        }

        public T Property
        {
            get { return Value; }
        }

        public static implicit operator T(ResourceProperty<T> resource)
        {
            return resource == null ? null : resource.Value;
        }
    }
}
