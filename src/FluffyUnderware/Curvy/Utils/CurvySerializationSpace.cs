using UnityEngine;
using FluffyUnderware.Curvy;

namespace FluffyUnderware.Curvy.Utils
{
    /// <summary>
    /// World is 0, so a fresh field serializes in World space.
    /// </summary>
    public enum CurvySerializationSpace
    {
        /// <summary>
        /// Use Spline coordinates
        /// </summary>
        World,
        /// <summary>
        /// Use coordinates (transform.position) relative to the transform the component resides on
        /// </summary>
        Self,
        /// <summary>
        /// Use coordinates (transform.position) relative to the spline's first ControlPoint
        /// </summary>
        /// <remarks>
        /// This Space should be used when de-serializing to another spline
        /// </remarks>
        WorldSpline
    }
}
