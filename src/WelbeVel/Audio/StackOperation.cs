namespace WelbeVel.Audio
{
    /// <summary>
    /// Pop, Push.
    /// </summary>
    public enum StackOperation
    {
        /// <summary>
        /// Pop is zero, so an unset field is Pop, not Push.
        /// </summary>
        Pop,
        Push
    }
}
