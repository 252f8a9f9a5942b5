public enum DifficultyType // MONOGAME CODE!!! DO NOT CHANGE!
{
    /// <summary>
    /// Normal is 0 and the default, and Veteran is 2.
    /// </summary>
    Normal,
    Hard,
    Veteran
}
