/*
 * Lets a tutorial force a named ship and fixed upgrade values, falling back to normal player
 * behaviour when these are not set.
 */
using UnityEngine;

public class TutorialPlayer : Player
{
    [Header("Tutorial Player")]
    public string ShipName;
    public UpgradeSlot[] CustomUpgradeSlot;

    public override void SpawnShip(string ID)
    {
        // A null or empty ShipName spawns the requested ID. Otherwise ShipName takes its place.
        if (string.IsNullOrEmpty(ShipName))
        {
            base.SpawnShip(ID);
        }
        else
        {
            base.SpawnShip(ShipName);
        }
    }

    public override float CalcUpgrade(UpgradeSlotType slotType)
    {
        // The first CustomUpgradeSlot entry with a matching type wins. Without one, the normal
        // reward calculation applies.
        var uslotData = System.Array.Find<UpgradeSlot>(CustomUpgradeSlot, a => a.UpgradeSlotType == slotType);
        if(uslotData != null)
        {
            return uslotData.value;
        }

        return RewardManager.CalcUpgrade(slotType, PlayerShipData, ShipSaveStats);
    }

    [System.Serializable]
    public class UpgradeSlot
    {
        public UpgradeSlotType UpgradeSlotType;
        public float value;
    }
}
