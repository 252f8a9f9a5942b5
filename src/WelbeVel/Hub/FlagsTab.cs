/*
 * A menu tab listing unlock settings per flag category: a locked level and a price factor from 0
 * to 1.
 */
using System;
using UnityEngine;

namespace WelbeVel.Hub
{
    public class FlagsTab : MenuTab
    {
        public UnlockInfo[] Unlocks;

        /// <summary>
        /// Returns the first entry for the category. With no match it returns a new entry with the
        /// default category, level 0 and price 1, and the array is left unchanged.
        /// </summary>
        public UnlockInfo GetFlagUnlockInfo(FlagCategory FlagCategory)
        {
            var unlockFlag = Array.Find(Unlocks, x => x.FlagCategory == FlagCategory);
            if (unlockFlag != null)
            {
                return unlockFlag;
            }
            return new UnlockInfo();
        }

        [Serializable]
        public class UnlockInfo
        {
            public FlagCategory FlagCategory;
            public int LockedLevel;
            [Range(0, 1)] public float Price = 1;
        }
    }
}
