/*
 * Holds session-wide player state in static fields: the current enemy, ally, treasure and
 * settlement, the map position and rotation, and a per-ship array of health modifiers. Health
 * modifiers are indexed by the Database index of the current ship in Account. They are serialized
 * to and from XML text and padded with 1 whenever the Database lists more ships than the stored
 * array holds. OnHealthChanged is raised by SetHealthModifier only.
 */
using System;
using UnityEngine.Purchasing;
using UnityEngine;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using GameSparks.Core;
using WelbeVel;
using WelbeVel.Garage;
using WelbeVel.Serialize;
using WelbeVel.Tools;
using WelbeVel.UI;

public class PlayerData
{
    [Obsolete("Use Account.Instance.")]
    public static int      Crew;



    public static TreasureID CurrentTreasureID = TreasureID.None;
		
	public static MissionMap.EnemyShipData  CurrentEnemy;
    public static MissionMap.EnemyShipData  CurrentAlly;

	/// <summary>
	/// Becomes true as soon as either map setter runs; SetMapLocation then resets it from the
	/// parsed position.
	/// </summary>
	public static ObservableProperty<bool> LocationSet = new ObservableProperty<bool>(false,false);

	private static Vector3 _mapLocation;
	public  static Vector3 MapLocation
	{
		get { return _mapLocation; }
		set
		{
			LocationSet.Property = true;
			_mapLocation = value;
		}
	}
	
	private static Vector3 _mapRotation;
	public  static Vector3 MapRotation
	{
		get { return _mapRotation; }
		set
		{
			LocationSet.Property = true;
			_mapRotation = value;
		}
	}
		
	/// <summary>
	/// Expects six '%'-separated floats, position then rotation: "10%0%5%0%90%0" gives position
	/// (10,0,5) and rotation (0,90,0). Fewer than six parts, or a part that is not a number, makes
	/// the parse throw. A position of exactly zero leaves LocationSet false, even though both
	/// setters had set it true.
	/// </summary>
	public static void SetMapLocation(string location)
	{
		string[] loc = location.Split('%');
		MapLocation  = new Vector3(float.Parse(loc[0]),float.Parse(loc[1]),float.Parse(loc[2]));
		MapRotation = new Vector3(float.Parse(loc[3]),float.Parse(loc[4]),float.Parse(loc[5]));
		
		LocationSet.Property = MapLocation != Vector3.zero;
	}
	
	public static InventoryItem BonusLoot;
    public static LocationID SettlementID = LocationID.None;
    public const int      MAX_DEATH_ITEM_PILES = 3;

    /// <summary>
    /// Starts with 17 slots; SetHealthModifiers replaces the array and may grow it to the Database
    /// ship count.
    /// </summary>
    public static float[]   PlayerHealthModifiers = new float[17];
    public static float GetHealthModifier()
    {
        int index = Database.Instance.GetShipIndex(Account.Instance.CurrentShipId.Property, true);
        return    PlayerHealthModifiers[index];  
    }
    public static void SetHealthModifier(float health)
    {
        int index = Database.Instance.GetShipIndex(Account.Instance.CurrentShipId.Property, true);
        PlayerHealthModifiers[index] = health;
        if (OnHealthChanged != null)
            OnHealthChanged();
    }
    private static void InitHealth()
    {
    }
    public static string GetHealthString()
    {
        return SerializeToString.XmlSerializeToString(PlayerHealthModifiers);
    }
    public static System.Action OnHealthChanged;
    /// <summary>
    /// Falls back to modifiers of 1 for every ship when deserialization yields null, then pads an
    /// array that is too short.
    /// </summary>
    public static void SetHealthModifiers(string text)
    {
        PlayerHealthModifiers    = SerializeToString.XmlDeserializeFromString<float[]>(text) ?? CreateHealthModifiers();
        CheckHealthModifiers();
    }
    /// <summary>
    /// Only grows the array: with 17 stored values and 19 ships, the first 17 are copied and
    /// indices 17 and 18 become 1. A longer array is left as it is.
    /// </summary>
    static void CheckHealthModifiers()
    {
        int shipsInDatabase = Database.Instance.Ships.Count;
        int actualModifiers = PlayerHealthModifiers.Length;
        int toFix           = shipsInDatabase - actualModifiers;

        if (toFix > 0)
        {
            float[] newModifiers = new float[shipsInDatabase];
            for (int i = 0; i < shipsInDatabase; i++)
            {
                if (i < actualModifiers)
                {
                    newModifiers[i] = PlayerHealthModifiers[i];
                }
                else
                {
                    newModifiers[i] = 1;
                }
            }
            PlayerHealthModifiers = newModifiers;
        }
    }
    protected static float[] CreateHealthModifiers()
    {
        int shipsInDatabase = Database.Instance.Ships.Count;
        float[] newModifiers = new float[shipsInDatabase];
        for (int i = 0; i < shipsInDatabase; i++)
        {
            newModifiers[i] = 1;
        }
        return newModifiers;   
    }

    public static bool ConvoyQuestComplete = false;
    
    public static float    ConvoyHealthModifier;
    public static int      RemainingConvoySpawns;
}
