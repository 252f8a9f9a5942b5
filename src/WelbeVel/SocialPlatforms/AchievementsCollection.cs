using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.SocialPlatforms
{
    /// <summary>The game's platform achievements, the asset at Resources "AchievementsCollection".</summary>
    [CreateAssetMenu(fileName = "AchievementsCollection", menuName = "WelbeVel/SocialPlatforms/AchievementsCollection")]
    public class AchievementsCollection : ScriptableObject
    {
        public List<Achievement> Achievements = new List<Achievement>();
    }
}
