using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.SocialPlatforms
{
    /// <summary>The game's platform leaderboards, the asset at Resources "LeaderboardsCollection".</summary>
    [CreateAssetMenu(fileName = "LeaderboardsCollection", menuName = "WelbeVel/SocialPlatforms/LeaderboardsCollection")]
    public class LeaderboardsCollection : ScriptableObject
    {
        public List<LeaderboardStat> Leaderboards = new List<LeaderboardStat>();
    }
}
