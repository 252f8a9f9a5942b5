/*
 * Defines serializable inventory entries; the market variant refills its Amount over time from a
 * stored tick timestamp and reports progress toward the next item.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;
using WelbeVel.TimeTools;

[Serializable]
public class InventoryItem 
{
	public ItemType Type;
	public float Amount;

	public InventoryItem() { }

	public InventoryItem(ItemType _type)
	{
		this.Type = _type;
	}

	public InventoryItem(ItemType _type, int _amount)
	{
		Type = _type;
		Amount = _amount;
	}

	public InventoryItem(ItemType _type, float _amount)
	{
		Type = _type;
		Amount = _amount;
	}

	public InventoryItem (InventoryItem inventoryItem)
	{
		this.Type = inventoryItem.Type;
		this.Amount = inventoryItem.Amount;
	}
}

[Serializable]
public class MarketInventoryItem : InventoryItem
{
	/// <summary>
	/// UTC ticks marking the start of the current refill period; it advances only by whole periods.
	/// </summary>
	public long Time;
	
	[XmlIgnore]
	public Action OnUpdateAmount;
	[XmlIgnore]
	public float NormalizedTime
	{
		get;
		protected set;
	}

	public MarketInventoryItem()
	{
	}

	/// <summary>
	/// Example with maxSeconds 600 and 1500 s elapsed: two items are added, Time moves forward 1200
	/// s so the extra 300 s carry over, and Amount is clamped to maxAmount.
	/// </summary>
	public void UpdateTime(int maxAmount, int maxSeconds, int cheatTime = 0)
	{
		var currentAmount = Mathf.RoundToInt(Amount);
		
		var utcTime = ProtectedTime.GetUTCTime().AddSeconds(cheatTime).Ticks;

		// A stored time later than now is reset to the current time, which avoids negative elapsed
		// time on later calls.
		if (Time > utcTime)
		{
			Debug.Log("Someone cheated the time :(");
			Time = ProtectedTime.GetUTCTime().Ticks;
		}

		var elapsedTime = new System.TimeSpan(utcTime - Time);
		var itemAdded = Mathf.Max((int)System.Math.Floor(elapsedTime.TotalSeconds / maxSeconds), 0);
		Time = Time + System.TimeSpan.FromSeconds(itemAdded * maxSeconds).Ticks;
		Amount = Mathf.Clamp(Amount + itemAdded, 0, maxAmount);

		if (currentAmount != Amount && OnUpdateAmount != null)
			OnUpdateAmount();
		
		// When not full, progress is elapsed time over one period: 300 of 600 s gives 0.5.
		if (Amount == maxAmount)
			NormalizedTime = 0;
		else
		{
			NormalizedTime = (elapsedTime.Ticks / (float)System.TimeSpan.FromSeconds(maxSeconds).Ticks);
		}
	}
}

public class MarketManager
{ 
	protected System.Collections.Generic.List<MarketInventoryItem> _marketInventoryItems;
}
