namespace GooglePlayGames.BasicApi
{
    /// Used to specify the time limit of the leaderboard page.
    public enum LeaderboardTimeSpan
    {
        /// <summary>
        /// Values start at 1, so a fresh field holds 0, which names no span.
        /// </summary>
        Daily = 1,
        Weekly = 2,
        AllTime = 3,
    }
}
