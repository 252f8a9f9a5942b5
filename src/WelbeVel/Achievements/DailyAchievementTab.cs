/*
 * An achievement tab subtype that adds no members, used for daily achievements.
 */
using UnityEngine;
using WelbeVel.Hub;

namespace WelbeVel.Achievements
{
    public class DailyAchievementTab : AchievementTab
    {
    }
}
