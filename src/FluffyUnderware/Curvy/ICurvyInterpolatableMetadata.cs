using UnityEngine;

namespace FluffyUnderware.Curvy
{
    /// <summary>
    /// This is the untyped form, for code that handles metadata without knowing its value type.
    /// ICurvyInterpolatableMetadata&lt;U&gt; adds a typed Interpolate alongside InterpolateObject.
    /// </summary>
    public interface ICurvyInterpolatableMetadata : ICurvyMetadata
    {
        /// <summary>
        /// returns the metadata value as an object
        /// </summary>
        object Value { get; }
        /// <summary>
        /// interpolate to another metadata instance and return an object
        /// </summary>
        /// <param name="b">other metadata instance</param>
        /// <param name="f">interpolation value (0..1)</param>
        object InterpolateObject(ICurvyMetadata b, float f);
    }

    /// <summary>
    /// Typed Interface for a interpolatable metadata class
    /// </summary>
    /// <typeparam name="U">type being returned by Value</typeparam>
    public interface ICurvyInterpolatableMetadata<U> : ICurvyInterpolatableMetadata
    {
        /// <summary>
        /// interpolate to another metadata instance
        /// </summary>
        /// <param name="b">other metadata instance</param>
        /// <param name="f">interpolation value (0..1)</param>
        U Interpolate(ICurvyMetadata b, float f);
    }
}
