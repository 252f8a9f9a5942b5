namespace WelbeVel.SocialPlatforms
{
    /// <summary>
    /// GreaterOrEqual, Equal, SmallerOrEqual
    /// </summary>
    public enum RuleCondition
    {
        /// <summary>
        /// There are no strict greater or smaller conditions, only inclusive bounds and equality.
        /// </summary>
        GreaterOrEqual,
        Equal,
        SmallerOrEqual
    }
}
