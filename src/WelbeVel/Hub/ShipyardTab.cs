/*
 * A shipyard tab listing price factors per upgrade slot type. A lookup with no match returns a new
 * entry for that type with price 1, which is not added to the array.
 */
using System;
using UnityEngine;

namespace WelbeVel.Hub
{
    [Serializable]
    public class ShipyardStats
    {
        public UpgradeSlotType Type;
        public float Price = 1;
    }

    [Serializable]
    public class ShipyardTab : MenuTab
    {
        public ShipyardStats[] Upgrades = new ShipyardStats[0];

        public ShipyardStats GetUpgrade(UpgradeSlotType Type)
        {
            var item = Array.Find(Upgrades, a => a.Type == Type);
            if (item == null)
            {
                item = new ShipyardStats();
                item.Type = Type;
            }
            return item;
        }
    }
}
