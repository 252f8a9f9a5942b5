namespace GooglePlayGames.BasicApi
{

    /// Used to specify start page of the leaderboard page.
    public enum LeaderboardStart
    {
        /// <summary>
        /// Values start at 1, so the default 0 names neither TopScores nor PlayerCentered.
        /// </summary>
        TopScores = 1,
        PlayerCentered = 2,
    }
}
