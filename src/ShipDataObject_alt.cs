/*
 * Defines the player-ship asset, which adds unlock and shop data, normalized costs, per-upgrade
 * limits, camera presets for each customization view and a special ability to the shared ship
 * definition. Upgrade limits are looked up by slot type. Saved progress is loaded through
 * ShipStats.LoadStats, keyed by the asset name. Editor context-menu items copy each camera preset
 * to the system clipboard as XML and paste it back into the same field.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Garage;
using WelbeVel.IAP.UI;
using WelbeVel.Serialize;

/// <summary>
/// Limits for one upgrade slot on a 0 to 1 scale; a new instance spans the full range, with Min 0
/// and Max 1.
/// </summary>
[System.Serializable]
public class ShipUpgrade
{
    public UpgradeSlotType Type;
    [Range(0, 1)] public float Min;
    [Range(0, 1)] public float Max = 1;
}

[System.Serializable]
[CreateAssetMenu(fileName = "PlayerShipData", menuName = "Warships/PlayerShipData", order = 1)]
public class PlayerShipData : ShipDataObject
{
    public enum SpecialAbility
    {
        None,
        Ramming,
        Spoopy
    }

    [Header("Item Info")]
    public UnlockType UnlockType;

    public int LevelRequired;
    public Vector3 ShipYardSpawnOffset;

    [Range(0, 1)]
    public float PurchaseCost;

    [Range(0, 1)]
    public float UpgradeCost;

    [Range(0, 1)]
    public float InventorySpace;

    [Range(0, 10)] public int EquipmentSlots;

    [IAPProductsName]
    public string IAPId;

    [Header("Camera")]
    public CameraSetting ShopCameraSettings;
    public CameraSetting FlagCustomizeCameraSettings;
    public CameraSetting SailCustomizeCameraSettings;
    public CameraSetting SkinCustomizeCameraSettings;
    public CameraSetting CannonsCustomizeCameraSettings;

    [Header("Special Ability")]
    public SpecialAbility Ability;
    [Header("IAP shop info")]
    [TextArea(3, 10)]
    public string ShipInfo;

    [Header("Ship Upgrade Stats")]
    public ShipUpgrade[] ShipMaxUpgrade;

    public float RewardMultiplier = 1;

    private ShipStats shipStats;

    /// <summary>
    /// Returns the first entry in ShipMaxUpgrade with the given type. When none matches, it logs
    /// and returns a new full-range limit that is not added to the array, so the log repeats on
    /// each such call. Array.Find throws if ShipMaxUpgrade is null.
    /// </summary>
    public ShipUpgrade GetShipStats(UpgradeSlotType type)
    {
        ShipUpgrade boost = System.Array.Find(ShipMaxUpgrade, a => a.Type == type);
        if (boost == null)
        {
            Debug.Log("<color=yellow>Error:</color> type:" + type + "is not set in " + name);
            boost = new ShipUpgrade();
            boost.Type = type;
            return boost;
        }
        return boost;
    }

    /// <summary>
    /// Reads the saved stats again on every call and overwrites the cached field; edits to the
    /// returned object are not written back by this method.
    /// </summary>
    public ShipStats GetShipStats()
    {
        shipStats = ShipStats.LoadStats(this);
        return shipStats;
    }

    [ContextMenu("Copy FlagCameraSettings")]
    void CopyFlagCameraSettings()
    {
        GUIUtility.systemCopyBuffer = SerializeToString.XmlSerializeToString(FlagCustomizeCameraSettings);
    }
    
    [ContextMenu("Copy SailCameraSettings")]
    void CopySailCameraSettings()
    {
        GUIUtility.systemCopyBuffer = SerializeToString.XmlSerializeToString(SailCustomizeCameraSettings);
    }
    
    [ContextMenu("Copy SkinCameraSettings")]
    void CopySkinCameraSettings()
    {
        GUIUtility.systemCopyBuffer = SerializeToString.XmlSerializeToString(SkinCustomizeCameraSettings);
    }
    
    [ContextMenu("Copy CannonsCameraSettings")]
    void CopyCannonsCameraSettings()
    {
        GUIUtility.systemCopyBuffer = SerializeToString.XmlSerializeToString(CannonsCustomizeCameraSettings);
    }
    
    /// <summary>
    /// Each paste leaves its field unchanged when deserializing the clipboard text returns null.
    /// </summary>
    [ContextMenu("Paste FlagCameraSettings")]
    void PasteFlagCameraSettings()
    {
        CameraSetting cameraSetting = SerializeToString.XmlDeserializeFromString<CameraSetting>(GUIUtility.systemCopyBuffer);
        if (cameraSetting != null)
        {
            FlagCustomizeCameraSettings = cameraSetting;
        }
    }
    
    [ContextMenu("Paste SailCameraSettings")]
    void PasteSailCameraSettings()
    {
        CameraSetting cameraSetting = SerializeToString.XmlDeserializeFromString<CameraSetting>(GUIUtility.systemCopyBuffer);
        if (cameraSetting != null)
        {
            SailCustomizeCameraSettings = cameraSetting;
        }
    }
    
    [ContextMenu("Paste SkinCameraSettings")]
    void PasteSkinCameraSettings()
    {
        CameraSetting cameraSetting = SerializeToString.XmlDeserializeFromString<CameraSetting>(GUIUtility.systemCopyBuffer);
        if (cameraSetting != null)
        {
            SkinCustomizeCameraSettings = cameraSetting;
        }
    }
    
    [ContextMenu("Paste CannonsCameraSettings")]
    void PasteCannonsCameraSettings()
    {
        CameraSetting cameraSetting = SerializeToString.XmlDeserializeFromString<CameraSetting>(GUIUtility.systemCopyBuffer);
        if (cameraSetting != null)
        {
            CannonsCustomizeCameraSettings = cameraSetting;
        }
    }
}
