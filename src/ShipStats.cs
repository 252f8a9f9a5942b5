/*
 * Models a ship's saved progress: unlock flag, crew, cosmetic ids, equipment, and a list of
 * upgrade slots whose levels top out at 4. Stats are stored as XML in SecurePlayerPrefs under the
 * ship name plus "_Stats". When nothing usable is saved, loading falls back to fresh defaults with
 * one slot per UpgradeSlotType and takes the unlock flag from the ship asset. UnlockShip
 * overwrites the stored stats and then raises the hub unlock event.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using WelbeVel;
using WelbeVel.Garage;

[Serializable]
public class PowerUpSlot
{
    public int Amount;
}

[Serializable]
public class UpgradeSlotInfo
{
    public int                          Level;
    public UpgradeSlotType              SlotType;

    /// <summary>
    /// Callbacks are kept out of both Unity and XML serialization, so they must be attached again
    /// after loading.
    /// </summary>
    [NonSerialized] [XmlIgnore]
    public Action                       OnUpdate;
    public List<PowerUpSlot>            PowerUpSlot  = new List<PowerUpSlot>();

    /// <summary>
    /// Maps the level onto 0 to 1, with 4 as the top; level 2 gives 0.5.
    /// </summary>
    public float Level01
    {
        get { return ((float)Level)/4; }
    }

    public void UpdateSlot()
    {
        if (OnUpdate != null)
        {
            OnUpdate();
        }
    }
}

[Serializable]
public class ShipStats
{
    public bool Unlocked;
    public int CurrentCrew;
    public string FlagId;
    public string SailId;
    public string SkinId;
    public List<UpgradeSlotInfo> Upgrades = new List<UpgradeSlotInfo>();

    public string[] Equipment = new string[0];
    
    /// <summary>
    /// Returns null only when the list itself is null. A missing slot type is created at level 0
    /// and added to the list, so this call can change what a later SaveStats writes.
    /// </summary>
    public UpgradeSlotInfo GetUpgrade(UpgradeSlotType slotType)
    {
        if (Upgrades == null)
            return null;
        
        UpgradeSlotInfo upgrade = Upgrades.Find(x => x.SlotType == slotType);
        if (upgrade == null)
        {
            upgrade = new UpgradeSlotInfo();
            upgrade.SlotType = slotType;
            Upgrades.Add(upgrade);
        }

        return upgrade;
    }

    public void UpdateSlots()
    {
    }

    /// <summary>
    /// Mean level rounded down: levels 1, 2 and 2 give 5/3 ≈ 1.67, so the result is 1.
    /// </summary>
    public int GetAverageLevel()
    {
        float combinedLevel = 0;
        int upgradesCount = Upgrades.Count;
        for (int i = 0; i < upgradesCount; i++)
        {
            var upgrade = Upgrades[i];
            combinedLevel += upgrade.Level;
        }

        return Mathf.FloorToInt(combinedLevel / upgradesCount);
    }

    public static void SaveStats(string id, ShipStats shipStats)
    {
        SecurePlayerPrefs.SetString(id + "_Stats", WelbeVel.Serialize.SerializeToString.XmlSerializeToString(shipStats));
    }
    
    /// <summary>
    /// id is both the storage key prefix and the Database lookup used for the default unlock state.
    /// Saved stats with an empty upgrade list count as missing and are replaced by defaults.
    /// </summary>
    public static ShipStats LoadStats(string id)
    {

        var shipStats = WelbeVel.Serialize.SerializeToString.XmlDeserializeFromString<ShipStats>((SecurePlayerPrefs.GetString(id + "_Stats", string.Empty)));
        if (shipStats == null ||
            shipStats.Upgrades.Count == 0)
        {
            var player = Database.Instance.GetShipData(id);
            shipStats = CreateDefaultShipsStats();
            shipStats.Unlocked = player.UnlockType == UnlockType.Unlocked;
        }

        return shipStats;
    }

    /// <summary>
    /// Loads the same way as the string overload, but keys by the asset's name and takes the unlock
    /// type from the given asset; a null asset logs an error and returns null.
    /// </summary>
    public static ShipStats LoadStats(PlayerShipData playerShipData)
    {
        if (playerShipData == null)
        {
            Debug.LogError("PlayerShipData is null and i don't know why");
            return null;
        }
        
        var shipStats = WelbeVel.Serialize.SerializeToString.XmlDeserializeFromString<ShipStats>((SecurePlayerPrefs.GetString(playerShipData.name + "_Stats", string.Empty)));
        if (shipStats == null ||
            shipStats.Upgrades.Count == 0)
        {
            shipStats = CreateDefaultShipsStats();
            shipStats.Unlocked = playerShipData.UnlockType == UnlockType.Unlocked;
        }

        return shipStats;
    }

    /// <summary>
    /// Creates one slot per enum name, casting its position to UpgradeSlotType, so slot types line
    /// up with the names only while the enum's values run 0, 1, 2 and so on. fullyUpgraded sets
    /// every level to 4.
    /// </summary>
    public static ShipStats CreateDefaultShipsStats(bool fullyUpgraded = false)
    {
        ShipStats shipStats = new ShipStats();
        string[] shipTypes = Enum.GetNames(typeof(UpgradeSlotType));
        for (int i = 0; i < shipTypes.Length; i++)
        {
            UpgradeSlotInfo upgradeSlotInfo = new UpgradeSlotInfo();
            upgradeSlotInfo.SlotType = (UpgradeSlotType)i;
            if (fullyUpgraded)
            {
                upgradeSlotInfo.Level = 4;
            }
            shipStats.Upgrades.Add(upgradeSlotInfo);
        }

        return shipStats;
    }
    
    /// <summary>
    /// Replaces any saved stats for this ship with fresh ones, discarding earlier upgrades and
    /// equipment. The key uses the asset name that the Database returns for shipName.
    /// </summary>
    public static void UnlockShip(string shipName, bool fullyUpgraded = false)
    {
        ShipStats shipStats = CreateDefaultShipsStats(fullyUpgraded);
        shipStats.Unlocked = true;
        SecurePlayerPrefs.SetString(Database.Instance.GetShipData(shipName).name + "_Stats", WelbeVel.Serialize.SerializeToString.XmlSerializeToString(shipStats));
        HubEvents.UnlockShip(shipName);
    }
}
