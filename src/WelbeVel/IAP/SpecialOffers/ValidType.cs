namespace WelbeVel.IAP.SpecialOffers
{
    /// <summary>
    /// NotReady,
    /// Ready,
    /// Expired,
    /// </summary>
    public enum ValidType
    {
        /// <summary>
        /// NotReady is zero, so an unset ValidType reads as NotReady.
        /// </summary>
        NotReady,
        Ready,
        Expired
    }
}
