/*
 * A menu tab that maps projectile types to unlock entries. A lookup with no match returns a new
 * entry with the default type and a price factor of 1, and does not store it.
 */
using System;
using UnityEngine;

namespace WelbeVel.Hub
{
    public class AmmoTab : MenuTab
    {
        public UnlockInfo[] Unlocks;

        public UnlockInfo GetFlagUnlockInfo(ProjectileType type)
        {
            var unlockFlag = Array.Find(Unlocks, x => x.Type == type);
            if (unlockFlag != null)
            {
                return unlockFlag;
            }
            return new UnlockInfo();
        }

        [Serializable]
        public class UnlockInfo
        {
            public ProjectileType Type;
            /// <summary>
            /// The price factor ranges from 0 to 1 and defaults to full price.
            /// </summary>
            [Range(0, 1)] public float Price = 1;
        }
    }
}
