/*
 * Leaderboard collection selector, with Public as 1 and Social as 2.
 */
namespace GooglePlayGames.BasicApi
{
    public enum LeaderboardCollection
    {
        Public = 1,
        Social = 2,
    }
}
