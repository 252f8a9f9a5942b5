/*
 * Marker PropertyAttribute with no data; only its presence on a field matters.
 */
using UnityEngine;

namespace WelbeVel.Tools
{
    public class UniqueIdentifierAttribute : PropertyAttribute
    {
        public UniqueIdentifierAttribute()
        {
        }
    }
}
