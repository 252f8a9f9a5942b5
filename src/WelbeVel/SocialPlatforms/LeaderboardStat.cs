using System;

namespace WelbeVel.SocialPlatforms
{
    /// <summary>The player's best score on one leaderboard; kept in LeaderboardsCollection and saved as XML.</summary>
    [Serializable]
    public class LeaderboardStat
    {
        public string Name;
        public LeaderboardOrder Order;
        public long Score;

        /// <summary>
        /// Keeps the better of the held score and the new one. For LowerIsBetter a held 0 means
        /// no score yet (as a platform reports it), and a new 0 changes nothing.
        /// </summary>
        public void SetScore(long score)
        {
            if (Order == LeaderboardOrder.HigherIsBetter)
            {
                if (score > Score)
                    Score = score;
            }
            else if (score > 0 && (Score <= 0 || score < Score))
            {
                Score = score;
            }
        }
    }
}
