/*
 * Central registry of game content, kept as a Singleton. Nested serializable entry classes pair an
 * asset field with a resource path, and the public lists hold those entries. Most getters search a
 * list by ID or enum and pass the hit to a matching Init method. That method fills the asset field
 * from its path only while the field is still empty, so an asset is loaded on first request and
 * reused once filled. Misses are mostly logged with Debug.LogError. Factions, settlements,
 * upgrades, commanders, missions, special objects and chests are returned as stored, with no path
 * loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.Easing;
using WelbeVel.MiniGames.Treasury;
using WelbeVel.Quests;
using WelbeVel.Utility;

public class Database : Singleton<Database> {

  public GlobalStats GlobalStats;
  public MainQuestline MainQuestline;
  public StoryQuestline StoryQuestline;
  public SettlementGlobalData SettlementData;
  public TreasuryItemsData GlobalTreasuryItems;

  [Serializable]
  public abstract class DBItem {
    public abstract void SetPath( string _path );
    public abstract void SetValue();
    public abstract void ClearValue();
    public abstract UnityEngine.Object GetObject();
  }

  [Serializable]
  public class DatabaseItem<T> : DBItem where T : UnityEngine.Object {
    public T Value;
    public string Path;

    public override void SetPath( string _path ) {
      Path = _path;
    }

    /// <summary>
    /// Loads only when Path is set; with an empty Path the current Value is left as it is,
    /// including one assigned in the inspector.
    /// </summary>
    public override void SetValue() {
      if( !string.IsNullOrEmpty( Path ) ) {
        Value = UtilityFunctions.GetAsset<T>( Path );
      }
    }

    /// <summary>
    /// Only the reference is dropped and Path is kept, so a later SetValue loads the asset again.
    /// </summary>
    public override void ClearValue() {
      Value = null;
    }

    public override UnityEngine.Object GetObject() {
      return Value;
    }
  }

  [Serializable]
  public class DatabaseNestedItem<T> : DatabaseItem<T> where T : UnityEngine.Object {
    /// <summary>
    /// Same as the base, except it calls the two-argument GetAsset overload and passes Path for
    /// both arguments.
    /// </summary>
    public override void SetValue() {
      if( !string.IsNullOrEmpty( Path ) ) {
        Value = UtilityFunctions.GetAsset<T>( Path, Path );
      }
    }
  }

  [Serializable]
  public class DatabaseGameObject : DatabaseItem<GameObject> {

  }


  [Serializable]
  public class DatabaseSprite : DatabaseNestedItem<Sprite> {
  }

  [Serializable]
  public class Ship {
    public string ID;
    public GameObject Prefab;
    public bool ShopItem;
    public FactionType FactionType;
    public string Path = string.Empty;
  }

  [Serializable]
  public class Enemy {
    public string ID;
    public GameObject Prefab;
    public string Path = string.Empty;
  }

  [Serializable]
  public class Gun {
    public string ID;
    public GameObject Prefab;
    public string Path = string.Empty;
  }

  [Serializable]
  public class Pickup {
    public PickupType Type;
    public GameObject Prefab;
    public string Path = string.Empty;
  }

  [Serializable]
  public class Flag {
    public string ID;
    public Sprite Icon;
    public Texture Texture;
    public bool HasMenuOutline;
    public FlagCategory FlagCat;
    public string Path = string.Empty;
    public string Path2 = string.Empty;

  }

  [Serializable]
  public class Skin {
    public string ID;
    public ShipClass ShipClass;
    public Material Material;
    public Sprite Icon;
    public string Path = string.Empty;
    public string Path2 = string.Empty;
  }

  [Serializable]
  public class Item {
    public ItemType Type;
    public string Name;
    public Sprite Icon;
    public string Path = string.Empty;
  }

  [Serializable]
  public class Faction {
    public FactionType Type;
    public ResourceSprite Icon;
    public ResourceSprite Settlement;
  }

  [Serializable]
  public class PowerUp {
    public PowerUpType Type;
    public Sprite Icon;
    public Sprite Icon2;
    public string Path = string.Empty;
    public string Path2 = string.Empty;
  }

  [Serializable]
  public class DialogueCharacter {
    public string Id;
    public string Name;
    public ResourceSprite Sprite;
  }

  [Serializable]
  public class Location {
    public LocationType LocationType;
    public LocationID LocationID;
    public Sprite SpriteIcon;
    public MapIconSize IconSize;
    public WelbeVel.Hub.ShopData ShopData;
    public MapIconUI MapIconPrefab;
    public bool ConstantQuestRequirement;
    public string Path = string.Empty;

    /// <summary>
    /// Declared explicitly because the copy constructor below would otherwise remove the implicit
    /// parameterless one.
    /// </summary>
    public Location() {

    }
    /// <summary>
    /// Copies only type, ID, icon and icon size; ShopData, MapIconPrefab, ConstantQuestRequirement
    /// and Path keep their defaults in the copy.
    /// </summary>
    public Location( Location loc ) {
      LocationType = loc.LocationType;
      LocationID = loc.LocationID;
      SpriteIcon = loc.SpriteIcon;
      IconSize = loc.IconSize;
    }
  }

  [Serializable]
  public class QuestLocation {
    public LocationID Location;
  }

  [Serializable]
  public class QuestIcon {
    public QuestType QuestType;
    public Sprite Icon;
    public bool MainQuest;
    public string Path = string.Empty;
  }

  [Serializable]
  public class FactionSail {
    public Texture Texture;
    public Texture Decal;
    public FactionType Faction;
    public string Path = string.Empty;
    public string Path2 = string.Empty;
  }

  [Serializable]
  public class TreasureQuest {
    public TreasureID TreasureID;
    public TreasureData TreasureData;
    public string Path = string.Empty;
  }

  [Serializable]
  public class Equipment {
    public int Tier;
    public EquipmentType Type;
    public Sprite Icon;
    public string Path = string.Empty;
  }

  [Serializable]
  public class SpecialObject {
    public string ID;
    public GameObject Prefab;
    public AnimationCurveDatabase Scriptableobject;
    public string Path = string.Empty;
  }

  [Serializable]
  public class TresureChest {
    public string ID;
    public GameObject Prefab;
    public string Path = string.Empty;
  }

  /// <summary>
  /// Filled in the inspector. The getters search these lists linearly with Find, so with duplicate
  /// keys the first match wins.
  /// </summary>
  public List<Ship> Ships = new List<Ship>();
  public List<Enemy> Enemies = new List<Enemy>();
  public List<Gun> Guns = new List<Gun>();
  public List<Pickup> Pickups = new List<Pickup>();
  public List<PowerUp> PowerUps = new List<PowerUp>();
  public List<DialogueCharacter> DialogueCharacters = new List<DialogueCharacter>();
  public List<Item> Items = new List<Item>();
  public List<Flag> Flags = new List<Flag>();
  /// <summary>
  /// Sails reuse the Flag entry type and InitFlag, but GetSail searches this list separately from
  /// Flags.
  /// </summary>
  public List<Flag> Sails = new List<Flag>();
  public List<Skin> Skins = new List<Skin>();
  public List<Faction> Factions = new List<Faction>();
  public List<ProjectileData> Projectiles = new List<ProjectileData>();
  public List<Location> Locations = new List<Location>();
  public List<TreasureQuest> TreasureQuests = new List<TreasureQuest>();

  /// <summary>
  /// Asset-based lists with no path loading; their getters return entries as stored.
  /// </summary>
  public List<CommanderDataObject> Commanders = new List<CommanderDataObject>();
  public List<MissionDataObject> Missions = new List<MissionDataObject>();
  public List<SailsModifiere> SailsUpgrades = new List<SailsModifiere>();
  public List<FactionSail> FactionSails = new List<FactionSail>();
  public List<GunModifiere> GunsUpgrades = new List<GunModifiere>();
  public List<QuestIcon> QuestIcons = new List<QuestIcon>();
  public List<Equipment> ShipEquipment = new List<Equipment>();
  public List<SpecialObject> SpecialObjects = new List<SpecialObject>();
  public List<TresureChest> TresureChests = new List<TresureChest>();

  public List<WelbeVel.Hub.ShopData> Settlements = new List<WelbeVel.Hub.ShopData>();

  protected override void Ini() {

  }

  /// <summary>
  /// The subscription lives only while the object is enabled; the matching removal in OnDisable
  /// stops a disabled or destroyed instance from receiving OnLoadScene.
  /// </summary>
  private void OnEnable() {
    EventManager.OnLoadScene += OnSceneLoad;
  }

  private void OnDisable() {
    EventManager.OnLoadScene -= OnSceneLoad;
  }

  void OnSceneLoad() {

  }

  /// <summary>
  /// Level is 1-based: level 1 reads Missions[0] and level 5 reads Missions[4]. Zero or negative
  /// levels are raised to index 0 by Mathf.Max.
  /// </summary>
  public MissionDataObject GetMission(int level) {
    if( level > 3 ) {
      return Missions[Mathf.Max( level - 1, 0 )];
    }
    return Missions[Mathf.Max( level - 1, 0 )];
  }

  /// <summary>
  /// Matches on the asset's Unity object name, not on any data field; a miss is logged and null is
  /// returned.
  /// </summary>
  public CommanderDataObject GetCommander( string Name ) {
    CommanderDataObject obj = Commanders.Find( x => x.name == Name );
    if( obj == null )
      Debug.LogError( "Unable to find Commander!" );
    return obj;
  }

  public Gun GetGun( string ID ) {
    Gun obj = Guns.Find( x => x.ID == ID );
    if( obj == null )
      Debug.LogError( "Unable to find Gun!" );

    InitGun( obj );

    return obj;
  }

  /// <summary>
  /// Reverse lookup from ship data to ID. It walks Ships in order, loading each prefab on the way,
  /// and compares the ShipObject's ShipData by reference. Ships without a prefab or ShipObject are
  /// skipped, and no match gives string.Empty.
  /// </summary>
  public string GetShipId( ShipDataObject shipdata ) {
    foreach( Ship ship in Ships ) {
      InitShip( ship );
      if( ship.Prefab == null ) {
        continue;
      }

      ShipObject obj = ship.Prefab.GetComponent<ShipObject>();
      if( obj != null && obj.ShipData == shipdata ) {
        return ship.ID;
      }
    }

    return string.Empty;
  }

  public Ship GetShip( string ID ) {
    // This one literal ID is rewritten to the second literal before the lookup, and a note is
    // logged.
    if( ID == "La_Cr?ole" ) {
      ID = "La_Créole";
      Debug.Log( "Serialization went wrong again" );
    }
    Ship obj = null;
    // An empty ID selects the first ship in the list instead of searching.
    if( ID == string.Empty ) {
      obj = Ships[0];
    } else {
      obj = Ships.Find( x => x.ID == ID );
    }

    // After this log, null is returned without calling InitShip. Most getters below still call
    // their init with a null object and throw.
    if( obj == null ) {
      Debug.LogError( "Unable to find Ship: " + ID );
      return null;
    }

    InitShip( obj );

    return obj;
  }

  /// <summary>
  /// With ShopIndex, the result is the position among ShopItem ships only: for [A shop, B not, C
  /// shop], C gives 1. Otherwise it is the list position. An unknown ID yields 0 either way.
  /// </summary>
  public int GetShipIndex( string ID, bool ShopIndex = false ) {
    int obj = 0;

    if( ShopIndex ) {
      int _index = 0;
      for( int i = 0; i < Ships.Count; i++ ) {
        if( Ships[i].ShopItem ) {
          if( Ships[i].ID == ID ) {
            obj = _index;
            break;
          }
          _index++;
        }
      }
    } else {
      obj = Mathf.Max( Ships.FindIndex( x => x.ID == ID ), 0 );
    }

    // The resulting number is used directly as a Ships index to initialize that entry.
    InitShip( Ships[obj] );

    return obj;

  }

  public Equipment GetEquipment( EquipmentType type, int tier ) {
    Equipment obj = ShipEquipment.Find( x => x.Type == type && x.Tier == tier );
    if( obj == null )
      Debug.LogError( "Unable to find Ship: " + type + " " + tier );

    InitShipEquipment( obj );

    return obj;
  }

  public Ship GetShip( int index ) {
    // Out-of-range indices are clamped instead of throwing: with 3 ships, 10 reads index 2 and -1
    // reads index 0.
    Ship obj = Ships[Mathf.Clamp( index, 0, Ships.Count - 1 )];
    if( obj == null )
      Debug.LogError( "Unable to find Ship!" );

    InitShip( obj );

    return obj;
  }

  public PlayerShipData GetShipData( string id ) {
    // Chains GetShip, the prefab's ShipObject component and an as-cast, so ship data that is not a
    // PlayerShipData comes back as null.
    return GetShip( id ).Prefab.GetComponent<ShipObject>().ShipData as PlayerShipData;
  }

  public PlayerShipData GetShipData( int index ) {
    return GetShip( index ).Prefab.GetComponent<ShipObject>().ShipData as PlayerShipData;
  }

  public Location GetLocation( LocationID LocationID ) {
    Location obj = Locations.Find( x => x.LocationID == LocationID );
    if( obj == null )
      Debug.LogError( "Unable to find Location!" );

    InitLocation( obj );

    return obj;
  }

  /// <summary>
  /// Returns the first Location of this type; other entries of the same type are reached only
  /// through the LocationID overload.
  /// </summary>
  public Location GetLocation( LocationType locationType ) {
    Location obj = Locations.Find( x => x.LocationType == locationType );
    if( obj == null )
      Debug.LogError( "Unable to find Location!" );

    InitLocation( obj );

    return obj;
  }

  /// <summary>
  /// A miss returns before InitTreasure is called.
  /// </summary>
  public TreasureQuest GetTreasureQuest( TreasureID treasureID ) {
    TreasureQuest obj = TreasureQuests.Find( x => x.TreasureID == treasureID );
    if( obj == null ) {
      Debug.LogError( "Unable to find TreasureQuest!" );
      return null;
    }
    InitTreasure( obj );

    return obj;
  }

  public Enemy GetEnemy( string ID ) {
    Enemy obj = Enemies.Find( x => x.ID == ID );
    if( obj == null )
      Debug.LogError( "Unable to find Enemy!" );

    InitEnemy( obj );

    return obj;
  }

  /// <summary>
  /// Logs nothing on a miss, and InitProjectile does nothing, so the entry is returned as stored,
  /// or null.
  /// </summary>
  public ProjectileData GetProjectile( ProjectileType type ) {
    ProjectileData obj = Projectiles.Find( x => x.Type == type );

    InitProjectile( obj );

    return obj;
  }

  public Pickup GetPickup( PickupType type ) {
    Pickup obj = Pickups.Find( x => x.Type == type );
    if( obj == null )
      Debug.LogError( "Unable to find Pickup!" );

    InitPickup( obj );

    return obj;
  }

  public PowerUp GetPowerUp( PowerUpType type ) {
    PowerUp obj = PowerUps.Find( x => x.Type == type );
    if( obj == null )
      Debug.LogError( "Unable to find Powerup!" );

    InitPowerUp( obj );

    return obj;
  }

  public Item GetItem( ItemType type ) {
    Item obj = Items.Find( x => x.Type == type );
    if( obj == null )
      Debug.LogError( "Unable to find inventroy object!" );

    InitItem( obj );

    return obj;
  }

  public Faction GetFaction( FactionType type ) {
    // A miss returns null without a log, and no loading takes place.
    return Factions.Find( x => x.Type == type );
  }

  /// <summary>
  /// Null, empty and unknown IDs all return null without a log; InitFlag runs only for a real
  /// match.
  /// </summary>
  public Flag GetFlag( string ID ) {
    if( string.IsNullOrEmpty( ID ) )
      return null;
    Flag obj = Flags.Find( x => x.ID == ID );

    if( obj == null )
      return null;

    InitFlag( obj );

    return obj;
  }

  public Skin GetSkin( string ID ) {
    if( string.IsNullOrEmpty( ID ) )
      return null;

    Skin obj = Skins.Find( x => x.ID == ID );

    if( obj == null )
      return null;

    InitSkin( obj );

    return obj;
  }

  /// <summary>
  /// An empty or null ID yields a fresh Flag with no assets, while an unknown non-empty ID yields
  /// null, so callers get different results for the two cases.
  /// </summary>
  public Flag GetSail( string ID ) {
    if( string.IsNullOrEmpty( ID ) )
      return new Flag();

    Flag obj = Sails.Find( x => x.ID == ID );

    if( obj != null )
      InitFlag( obj );

    return obj;
  }

  public FactionSail GetFactionSail( FactionType faction ) {
    FactionSail obj = FactionSails.Find( x => x.Faction == faction );
    if( obj == null )
      Debug.LogError( "No Faction Sail found!" );

    InitFactionSail( obj );

    return obj;
  }

  /// <summary>
  /// With mainQuest set, the QuestType argument is ignored and the first entry flagged MainQuest is
  /// used. Otherwise the entry must match the type and must not be flagged. Only the Icon is
  /// returned, after lazy loading.
  /// </summary>
  public Sprite GetQuestIcon( QuestType ID, bool mainQuest = false ) {
    QuestIcon obj;
    if( mainQuest ) {
      obj = QuestIcons.Find( x => x.MainQuest == true );
    } else {
      obj = QuestIcons.Find( x => x.QuestType == ID && x.MainQuest == false );
    }
    if( obj == null )
      Debug.LogError( "No QuestIcon found!" );

    InitQuestIcon( obj );

    return obj.Icon;
  }

  public SpecialObject GetSpecialObject( string ID ) {
    SpecialObject obj = SpecialObjects.Find( x => x.ID == ID );
    if( obj == null )
      Debug.LogError( "No Special Object found!" );

    return obj;
  }

  /// <summary>
  /// Returned as stored; its Path is not loaded from here.
  /// </summary>
  public TresureChest GetTresureChest( string ID ) {
    TresureChest obj = TresureChests.Find( x => x.ID == ID );
    if( obj == null )
      Debug.LogError( "No Tresure Chest found!" );

    return obj;
  }

  /// <summary>
  /// Lazy load shared by the Init methods: the asset is fetched from Path only while the field is
  /// still null. An inspector-assigned prefab is therefore kept, and a loaded one is reused on
  /// later calls.
  /// </summary>
  public void InitGun( Gun obj ) {
    if( obj.Prefab == null && !string.IsNullOrEmpty( obj.Path ) ) {
      obj.Prefab = UtilityFunctions.GetAsset<GameObject>( obj.Path );
    }
  }

  public void InitShip( Ship obj ) {
    if( obj.Prefab == null && !string.IsNullOrEmpty( obj.Path ) ) {
      obj.Prefab = UtilityFunctions.GetAsset<GameObject>( obj.Path );
    }
  }

  public void InitShipEquipment( Equipment obj ) {
    if( obj.Icon == null && !string.IsNullOrEmpty( obj.Path ) ) {
      // Sprite fields use the two-argument GetAsset with the path in both places, as
      // DatabaseNestedItem does.
      obj.Icon = UtilityFunctions.GetAsset<Sprite>( obj.Path, obj.Path );
    }
  }

  public void InitEnemy( Enemy obj ) {
    if( obj.Prefab == null && !string.IsNullOrEmpty( obj.Path ) ) {
      obj.Prefab = UtilityFunctions.GetAsset<GameObject>( obj.Path );
    }
  }

  public void InitLocation( Location obj ) {
    if( obj.SpriteIcon == null && !string.IsNullOrEmpty( obj.Path ) ) {
      obj.SpriteIcon = UtilityFunctions.GetAsset<Sprite>( obj.Path, obj.Path );
    }
  }

  public void InitTreasure( TreasureQuest obj ) {
    if( obj.TreasureData == null && !string.IsNullOrEmpty( obj.Path ) ) {
      // Loads through Resources.Load with an explicit type. The as-cast leaves the field null when
      // nothing of that type is found, so the next call tries again.
      obj.TreasureData = Resources.Load( obj.Path, typeof( TreasureData ) ) as TreasureData;
    }
  }

  public void InitProjectile( ProjectileData obj ) {
  }

  public void InitPickup( Database.Pickup obj ) {
    if( obj.Prefab == null && !string.IsNullOrEmpty( obj.Path ) ) {
      obj.Prefab = UtilityFunctions.GetAsset<GameObject>( obj.Path );
    }
  }

  /// <summary>
  /// Icon and Icon2 load independently, each only when its own field is empty and its own path is
  /// set.
  /// </summary>
  public void InitPowerUp( Database.PowerUp obj ) {
    if( obj.Icon == null && !string.IsNullOrEmpty( obj.Path ) ) {
      obj.Icon = UtilityFunctions.GetAsset<Sprite>( obj.Path, obj.Path );
    }
    if( obj.Icon2 == null && !string.IsNullOrEmpty( obj.Path2 ) ) {
      obj.Icon2 = UtilityFunctions.GetAsset<Sprite>( obj.Path2, obj.Path2 );
    }
  }

  public void InitItem( Database.Item obj ) {
    if( obj.Icon == null && !string.IsNullOrEmpty( obj.Path ) ) {
      obj.Icon = UtilityFunctions.GetAsset<Sprite>( obj.Path, obj.Path );
    }
  }

  public void InitFactionSail( FactionSail obj ) {
    if( obj.Texture == null && !string.IsNullOrEmpty( obj.Path ) ) {
      // Texture uses the one-argument load, while Decal uses the two-argument one with Path2
      // repeated.
      obj.Texture = UtilityFunctions.GetAsset<Texture>( obj.Path );
    }
    if( obj.Decal == null && !string.IsNullOrEmpty( obj.Path2 ) ) {
      obj.Decal = UtilityFunctions.GetAsset<Texture>( obj.Path2, obj.Path2 );
    }
  }

  public void InitQuestIcon( QuestIcon obj ) {
    if( obj.Icon == null && !string.IsNullOrEmpty( obj.Path ) ) {
      obj.Icon = UtilityFunctions.GetAsset<Sprite>( obj.Path, obj.Path );
    }
  }

  public void InitFlag( Flag obj ) {
    if( obj.Icon == null && !string.IsNullOrEmpty( obj.Path ) ) {
      obj.Icon = UtilityFunctions.GetAsset<Sprite>( obj.Path, obj.Path );
    }
    if( obj.Texture == null && !string.IsNullOrEmpty( obj.Path2 ) ) {
      // Passes string.Empty as the second argument, unlike the Icon load above, which repeats the
      // path.
      obj.Texture = UtilityFunctions.GetAsset<Texture>( obj.Path2, string.Empty );
    }
  }

  public void InitSkin( Skin obj ) {
    if( obj.Icon == null && !string.IsNullOrEmpty( obj.Path ) ) {
      obj.Icon = UtilityFunctions.GetAsset<Sprite>( obj.Path, obj.Path );
    }
    // Material comes from Path2, and Icon from Path.
    if( obj.Material == null && !string.IsNullOrEmpty( obj.Path2 ) ) {
      obj.Material = UtilityFunctions.GetAsset<Material>( obj.Path2, obj.Path2 );
    }
  }

  /// <summary>
  /// Linear search for the settlement whose SettlementAddon has this Location. Null entries and
  /// entries without the addon are skipped, and no match returns null.
  /// </summary>
  public WelbeVel.Hub.ShopData GetSettlement( LocationID ID ) {
    foreach( WelbeVel.Hub.ShopData data in Settlements ) {
      if( data != null ) {
        WelbeVel.Hub.SettlementAddon addon = data.GetAddon<WelbeVel.Hub.SettlementAddon>();
        if( addon != null ) {
          if( addon.Location == ID )
            return data;
        }
      }
    }

    return null;
  }
  /// <summary>
  /// Starts at a random offset and walks the whole list once with wraparound: with 4 entries and
  /// start 2, the order is 2, 3, 0, 1. The first non-null entry with a SettlementAddon outside the
  /// Hub is returned, so only the starting point is random.
  /// </summary>
  public WelbeVel.Hub.ShopData GetRandomSettlement() {
    // An empty list gives Random.Range(0, 0), which returns 0; the loop then does not run and the
    // error path below is taken.
    int count = Settlements.Count;
    int start = UnityEngine.Random.Range( 0, count );
    for( int i = 0; i < count; i++ ) {
      WelbeVel.Hub.ShopData data = Settlements[( i + start ) % count];
      if( data == null ) {
        continue;
      }
      WelbeVel.Hub.SettlementAddon addon = data.GetAddon<WelbeVel.Hub.SettlementAddon>();
      if( addon != null && addon.Location != LocationID.Hub ) {
        return Settlements[( i + start ) % count];
      }
    }
    Debug.LogError( "Could not find random settlement, returning null." );
    return null;
  }

  /// <summary>
  /// Plain Find by ID with no log, returning null on a miss; GetGunUpgrade and GetDialogueCharacter
  /// below work the same way.
  /// </summary>
  public StatsModifiere GetSailUpgrade( string id ) {
    return SailsUpgrades.Find( a => a.ID == id );
  }

  public GunModifiere GetGunUpgrade( string id ) {
    return GunsUpgrades.Find( a => a.ID == id );
  }

  public DialogueCharacter GetDialogueCharacter( string id ) {
    return DialogueCharacters.Find( a => a.Id == id );
  }
}

/// <summary>
/// Non-generic Sprite version of ResourceProperty, used by the Faction and DialogueCharacter sprite
/// fields.
/// </summary>
[Serializable]
public class ResourceSprite : ResourceProperty<Sprite> {
}
