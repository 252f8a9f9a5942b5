namespace WelbeVel.SocialPlatforms
{
    /// <summary>
    /// HigherIsBetter, LowerIsBetter
    /// </summary>
    public enum LeaderboardOrder
    {
        // Higher numerical time is better.
        HigherIsBetter, 
        
        // Lower numerical time is better.
        LowerIsBetter
    }
}
