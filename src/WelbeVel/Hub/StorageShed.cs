/*
 * A Building that ignores negative levels instead of passing them on to the base model swap.
 */
using UnityEngine;

namespace WelbeVel.Hub
{
    public class StorageShed : Building
    {
        protected override void UpdateBuilding(int currentLevel)
        {
            if (currentLevel < 0)
            {
                return;
            }

            base.UpdateBuilding(currentLevel);
        }
    }
}
