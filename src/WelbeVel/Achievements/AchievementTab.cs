/*
 * A menu tab asset that holds the achievement resource entries it lists.
 */
using UnityEngine;
using WelbeVel.Hub;

namespace WelbeVel.Achievements
{
    public class AchievementTab : MenuTab
    {
        public ResourceAchievementData[] Achievements;
    }
}
