namespace FluffyUnderware.DevTools
{
    /// <summary>
    /// Specifies message types
    /// </summary>
    public enum DTMessageType
    {
        /// <summary>
        /// no message
        /// </summary>
        None,
        /// <summary>
        /// an info message
        /// </summary>
        Info,
        /// <summary>
        /// a warning
        /// </summary>
        Warning,
        /// <summary>
        /// an error message
        /// </summary>
        Error
    }
}
