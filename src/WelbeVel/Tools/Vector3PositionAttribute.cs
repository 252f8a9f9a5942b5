/*
 * Marker PropertyAttribute without data; only its presence on a field matters.
 */
using UnityEngine;

namespace WelbeVel.Tools
{
    public class Vector3PositionAttribute : PropertyAttribute
    {
        public Vector3PositionAttribute()
        {
        }
    }
}
