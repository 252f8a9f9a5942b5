/*
 * A serializable resource property wrapping achievement data, for use in inspector-assigned
 * arrays.
 */
using System;
using WelbeVel.Serialize;
using WelbeVel.TimeTools;
using WelbeVel.Utility;

namespace WelbeVel.Achievements
{
    [Serializable]
    public class ResourceAchievementData : ResourceProperty<AchievementData>
    {
    }
}
