/*
 * Connects a list of special-power buttons to the account's charge counts. Start binds each button
 * to its power type. A click goes through Onclick, which reports the click and, if charges remain,
 * spends one and raises AccountChanged. That event runs OnChanged, which redraws every label from
 * the account dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.UI;
using UnityEngine.UI;

public class SpecialPowers : MonoBehaviour
{
    [Serializable]
	public class Power
    {
		public SpecialType Type;
		public UIButton Button;
		public Text Label;

		[HideInInspector]public int Amount;
	}
	
	public Color NormalColor = Color.white;
	public Color EmptyColor = Color.red;
	
	public List<Power> Specials = new List<Power>();

	void Start()
    {
		for(int i = 0; i < Specials.Count; i++)
        {
			// The type is copied into a local inside the loop so each lambda keeps its own value.
			// Capturing i would read Specials[i] at click time, when i equals Count.
			SpecialType temptype = Specials[i].Type;
            Specials[i].Button.onClick.AddListener(() => { Onclick(temptype); });
        }
	}
	
	protected void OnEnable(){
		Account.Instance.OnChanged += OnChanged;
		// Draws the labels at once so they are correct before any account change fires.
		OnChanged();
	}
	
	protected void OnDisable(){
		Account.Instance.OnChanged -= OnChanged;
	}
	
	// Spends one charge from the account; the events carry the stock held at the click.
	void Onclick(SpecialType type)
    {
		int amount;
		// If the type has no entry, amount stays 0. SpecialClick then reports 0 and nothing is
		// spent.
		Account.Instance.SpecialPowerAmounts.Property.TryGetValue(type, out amount);
		EventManager.SpecialClick(type, amount);
		if (amount > 0)
		{
			Account.Instance.SpecialPowerAmounts.Property[type] = amount - 1;
			EventManager.SpecialUsed(type, amount);
			Account.Instance.AccountChanged();
		}
    }
	
	void OnSpecialAmountReceived(SpecialType type, int amount)
    {
		// Find returns null for a type not in Specials, and then nothing happens.
		Power power = Specials.Find(x => x.Type == type);

        if (power != null)
        {
            power.Amount = amount;
            power.Label.text = amount.ToString ();
            // Uses fixed red for zero and white otherwise, not the inspector colors.
            power.Label.color = amount == 0 ? Color.red : Color.white;
            // Raising AccountChanged calls OnChanged, which rewrites this label from the account
            // dictionary rather than from the amount passed in.
            Account.Instance.AccountChanged();
        }
    }

	private void OnChanged()
    {
		foreach(Power special in Specials)
        {
			if(Account.Instance.SpecialPowerAmounts.Property.ContainsKey(special.Type))
            {
				int amount = Account.Instance.SpecialPowerAmounts.Property[special.Type];
				special.Label.text = amount.ToString();
				special.Label.color = amount > 0 ? NormalColor : EmptyColor;
			}
			else
            {
				special.Label.text = "0";
				special.Label.color = EmptyColor;
			}
		}
	}
}
