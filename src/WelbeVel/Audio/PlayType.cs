namespace WelbeVel.Audio
{
    /// <summary>
    /// InOrder, Random.
    /// </summary>
    public enum PlayType
    {
        /// <summary>
        /// InOrder is zero, the default of an unset field.
        /// </summary>
        InOrder,
        Random
    }
}
