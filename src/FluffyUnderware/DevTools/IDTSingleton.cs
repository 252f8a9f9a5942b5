namespace FluffyUnderware.DevTools
{
    /// <summary>
    /// Only the merge call is defined here, and which copy survives is up to implementers.
    /// </summary>
    public interface IDTSingleton
    {
        /// <summary>
        /// merges in a newly created instance, that might be the real instance
        /// </summary>
        /// <param name="newInstance"></param>
        void MergeDoubleLoaded(IDTSingleton newInstance);
    }
}
