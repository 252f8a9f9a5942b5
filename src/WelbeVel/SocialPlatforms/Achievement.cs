using System;

namespace WelbeVel.SocialPlatforms
{
    /// <summary>
    /// One platform achievement as the game counts it: Current counts toward Goal. Kept in the
    /// AchievementsCollection asset and saved as XML, so only the fields are stored; Progress,
    /// ProgressRatio and Completed follow from them.
    /// </summary>
    [Serializable]
    public class Achievement
    {
        public string Name;
        /// <summary>Achievements of one collection are counted together (IncrementCollection).</summary>
        public string Collection;
        public AchievementProgressType ProgressType;
        public int Goal = 1;
        public int Current;

        /// <summary>A goal below 1 counts as 1.</summary>
        int Target { get { return Math.Max(Goal, 1); } }

        public bool Completed { get { return Current >= Target; } }

        /// <summary>0 to 1.</summary>
        public float ProgressRatio { get { return Math.Clamp(Current, 0, Target) / (float)Target; } }

        /// <summary>Percent, 0 to 100, as the platforms take it.</summary>
        public int Progress { get { return (int)(Math.Clamp(Current, 0, Target) * 100L / Target); } }

        /// <summary>Keeps Current within 0 and the goal.</summary>
        public void Validate()
        {
            Current = Math.Clamp(Current, 0, Target);
        }

        public void Reset()
        {
            Current = 0;
        }
    }
}
