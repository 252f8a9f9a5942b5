namespace FluffyUnderware.DevTools
{
    /// <summary>
    /// Specifies how to clamp a values
    /// </summary>
    public enum DTValueClamping
    {
        /// <summary>
        /// no limits
        /// </summary>
        None,
        /// <summary>
        /// use minimum value
        /// </summary>
        Min,
        /// <summary>
        /// use maximum value
        /// </summary>
        Max,
        /// <summary>
        /// use both minimum and maximum value
        /// </summary>
        Range
    }
}
