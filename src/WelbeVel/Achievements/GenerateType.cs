namespace WelbeVel.Achievements
{
    /// <summary>
    /// None, Random, XpLevel.
    /// </summary>
    public enum GenerateType
    {
        /// <summary>
        /// None is zero, the default of an unset field.
        /// </summary>
        None,
        Random,
        XpLevel,
    }
}
