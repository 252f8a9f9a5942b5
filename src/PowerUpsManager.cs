/*
 * Keeps the player's power-up inventory as XML in the account: adding one grows a stack,
 * activating one spends a charge and starts a countdown, and the PowerUpTimer coroutine ticks
 * every second, saving as it goes, until nothing is active. OnPowerUpsUpdated is raised after
 * changes so listeners can refresh.
 */
using WelbeVel;
using WelbeVel.Serialize;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.TimeTools;

public class PowerUp
{
	/// <summary>
	/// Index into powerUpData saved with the entry, so reordering that array changes which duration
	/// a saved entry uses.
	/// </summary>
	public int PowerUpDataIndex;
	public PowerUpType PowerUpType;
	public int RemainingTime;
	public bool Active;
	public int Amount;
}

[System.Serializable]
public class PowerUpData
{
	public PowerUpType PowerUpType;
	public float DurationHours;
	public int Price;
}

public class PowerUpsManager : Singleton<PowerUpsManager>
{
	public static EventManager.Event OnPowerUpsUpdated;
	
	[SerializeField]
	private PowerUpData[] powerUpData;
	
	/// <summary>
	/// Number of entries PowerUpTimer walks; AddPowerUp increments it and SetSavedPowerUps sets it
	/// from a loaded list.
	/// </summary>
	private int powerUpsCount;
	/// <summary>
	/// Guards against starting a second PowerUpTimer.
	/// </summary>
	private bool coroutineActive;
	
	protected override void Ini()
	{
		Load();
	}

	private List<PowerUp> powerUps = new List<PowerUp>();
	
	public void AddPowerUp(PowerUpType powerUpType)
	{
		int index = -1;
		if ( (index = powerUps.FindIndex(x => x.PowerUpType == powerUpType)) != -1)
		{
			// An existing entry of the type gains a charge, even while it is active.
			powerUps[index].Amount++;
		}
		else
		{
			if (powerUpData != null)
			{
				// Entries are created only for types present in powerUpData; an unknown type adds
				// nothing but still saves and notifies.
				int powerUpDataIndex = System.Array.IndexOf(
											powerUpData, 
											System.Array.Find<PowerUpData>(
														powerUpData, 
														x=>x.PowerUpType == powerUpType)
															); 
				if (powerUpDataIndex >= 0 )
				{
					PowerUp powerUp = new PowerUp();
					powerUp.PowerUpDataIndex = powerUpDataIndex;
					powerUp.PowerUpType = powerUpType;
					powerUp.Amount = 1;
					powerUps.Add(powerUp);
					powerUpsCount++;
				}
			}
			else
			{
				Debug.LogError("Power up data is NULL");
			}
		}
		
		Save ();
		if (OnPowerUpsUpdated != null)
			OnPowerUpsUpdated();
	}

	public void ActivatePowerUp(PowerUpType powerUpType)
	{
		int powerUpIndex = 0;
        // if this powerup is in inventory
			if ( (powerUpIndex = powerUps.FindIndex(x => x.PowerUpType == powerUpType)) != -1)
		{

			if (powerUps[powerUpIndex].Active == false) // If powerup is not yet active 
			{
				if (Activate(powerUps[powerUpIndex])) // Activate it
				{
					if (OnPowerUpsUpdated != null)
						OnPowerUpsUpdated();
					// Timer should count down
				}				
			}
			else
			{
				Debug.LogError("Power Up Activated while still active");
			}
		}
		
		// The timer starts even when nothing was activated; with no active entry it stops after
		// its first one-second wait.
		if (!coroutineActive)
		{
			StartCoroutine("PowerUpTimer");
		}
		
		Save ();
		if (OnPowerUpsUpdated != null)
			OnPowerUpsUpdated();
	}

	public bool Activate(PowerUp powerUp)
	{
		if (powerUp.Amount < 1)
		{
			return false;
		}
		// Hours become whole seconds: 0.5 h gives 1800.
		powerUp.RemainingTime = (int)(powerUpData[powerUp.PowerUpDataIndex].DurationHours * 3600);
		powerUp.Active = true;
		// One charge is used at activation; expiry takes none.
		powerUp.Amount = Mathf.Max(0, powerUp.Amount - 1 );		
		return true;
	}
	
	public string GetSerializedPowerUps()
	{
		return SerializeToString.XmlSerializeToString(powerUps);
	}
	
	public void Save()
	{
		string serializedPowerUps = GetSerializedPowerUps();
		Singleton<Account>.Instance.PowerUpsData.Property = GetSerializedPowerUps();
	}
	
	public void Load()
	{
		SetSavedPowerUps(Singleton<Account>.Instance.PowerUpsData.Property);
	}

	public void SetSavedPowerUps(string savedPowerUps)
	{
		// A null or empty save gives an empty inventory.
		if (string.IsNullOrEmpty(savedPowerUps))
		{
			powerUps = new List<PowerUp>();
			return;
		}
		
		powerUps = SerializeToString.XmlDeserializeFromString<List<PowerUp>>(savedPowerUps) ?? new List<PowerUp>();

		powerUpsCount = powerUps.Count;
        for (int i = 0; i < powerUpsCount; i++)
		{		
			// One running timer serves all entries, so the scan stops at the first active one.
			if(powerUps[i].Active)
			{
				if (!coroutineActive)
					StartCoroutine("PowerUpTimer");
				break;
			}
		}
	}

    
    public bool HasActivePowerUp(PowerUpType powerUpType)
    {
        return powerUps.FindIndex(x => (x.PowerUpType == powerUpType && x.Active == true)) > -1;
    }
    
    public PowerUp GetPowerUp(PowerUpType powerUpType)
    {
        return powerUps.Find(x => x.PowerUpType == powerUpType);
    }

	/// <summary>
	/// Counts spare charges: only inactive entries add their Amount, so stacks of 2 inactive and 1
	/// active give 2.
	/// </summary>
	public int GetPowerUpsCount()
	{
		int powerUpsListCount = powerUps.Count;
		int powerUpsCount = 0;
		for (int i = 0; i < powerUpsListCount; i ++)
		{
			PowerUp powerUp = powerUps[i];

			if (powerUp.Amount > 0 && !powerUp.Active)
			{
				powerUpsCount += powerUp.Amount;
			}
		}

		return powerUpsCount;
	}
	
	private IEnumerator PowerUpTimer()
	{
		coroutineActive = true;
		WaitForSeconds wfs = new WaitForSeconds(1.0f);
		bool shouldStayActive = false;
		while(true)
		{
			yield return wfs;
			shouldStayActive = false;
			// Each second every active entry loses one second; the tick in which one expires still
			// counts as active, so its expired state is saved before the next tick ends the loop.
			for (int i = powerUpsCount - 1; i >= 0; --i)
			{
				if (powerUps[i].Active)
				{
					powerUps[i].RemainingTime-= 1;
					if (powerUps[i].RemainingTime <= 0)
					{
						powerUps[i].Active = false;
						if (OnPowerUpsUpdated != null)
						{
							OnPowerUpsUpdated();
						}
					}
					
					shouldStayActive = true;
				}
			}
			
			if (!shouldStayActive)
			{
				break;
			}
			
			Save();
		}
		
		
		// Cleared on exit so a later activation can start a new timer.
		coroutineActive = false;
	}
}
