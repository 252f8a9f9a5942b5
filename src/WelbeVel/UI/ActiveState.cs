namespace WelbeVel.UI 
{
    /// <summary>
    /// None, Disable, Enable
    /// </summary>
    public enum ActiveState
    {
        // Not active and not inacitve. 
        None,
        // Disable a button/animation. (false)
        Disable,
        // Enable a button/animation. (true)
        Enable
    }
}
