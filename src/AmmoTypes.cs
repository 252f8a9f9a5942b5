/*
 * Keeps the ammo buttons in step with the ammo amounts that EventManager reports. Start wires each
 * slot's button to OnClick with that slot's index and asks for the starting amounts, which arrive
 * through SetAmmoAmount. The ammo-used event lowers a slot's count and, once the count reaches
 * zero, selects the Cannonball slot. OnClick copies the chosen slot's type and icon onto the main
 * fire button and announces the change; the fire button itself only forwards FireInput.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using System.Collections.Generic;
using WelbeVel;
using WelbeVel.UI;

public class AmmoTypes : MonoBehaviour {

	public Color NormalColor = Color.white;
	public Color EmptyColor = Color.red;

	/// <summary>
	/// OnClick overwrites this slot's Type and Icon sprite so that it mirrors the selected slot.
	/// </summary>
	public Ammo MainFireButton;

	public List<Ammo> AmmoSlots = new List<Ammo>();

	[System.Serializable]
	public class Ammo {
		public ProjectileType Type;
		public UIButton Button;
		public GameObject AmountObject;
		public Image Icon;
		public Text Label;
		[HideInInspector]
		public int Amount;
	}

	void OnEnable () {
		EventManager.OnAmmoUsed += EventManager_OnAmmoUsed;
		MainFireButton.Button.onClick.AddListener(OnFireButton);
	}

	void OnDisable () {
		EventManager.OnAmmoUsed -= EventManager_OnAmmoUsed;
		MainFireButton.Button.onClick.RemoveListener(OnFireButton);
	}

	void Start () {

		for(int i = 0; i < AmmoSlots.Count; i++) {
			// The index is copied first because a for-loop variable is shared by every lambda;
			// without the copy, every button would pass AmmoSlots.Count.
			int index = i;
			AmmoSlots[i].Button.onClick.AddListener(() => { OnClick(index); });
		}

		RequestAmmoAmounts();
	}

	public void RequestAmmoAmounts () {
		EventManager.RequestAmmoAmounts(SetAmmoAmount);
	}

	void EventManager_OnAmmoUsed (ProjectileType type, int amount) {
		// Find returns only the first slot of a given type, so when two slots share a type only
		// the first one is updated.
		var slot = AmmoSlots.Find(x => x.Type == type);
		if(slot != null) {

			// An amount of -1 means unlimited, so nothing is used up.
			if(slot.Amount == -1) {
				return;
			}

			// Fireball and Chain always lose one per event whatever amount is passed; other types
			// lose the amount, clamped at zero, so 3 left with an amount of 5 gives 0.
			if(type == ProjectileType.Fireball || type == ProjectileType.Chain) {
				slot.Amount = Mathf.Max(slot.Amount - 1, 0);
			}

			else {
				slot.Amount = Mathf.Max(slot.Amount - amount, 0);
			}

			// An empty slot switches the selection to Cannonball, which OnClick accepts even when
			// its count is zero.
			if(slot.Amount <= 0) {
				var cannonballSlot = AmmoSlots.FindIndex(a => a.Type == ProjectileType.Cannonball);
				if(cannonballSlot != -1) {
					OnClick(cannonballSlot);
				}
			}

			SetLabels(slot);
		}
	}

	void SetAmmoAmount (ProjectileType type, int amount) {
		var slot = AmmoSlots.Find(x => x.Type == type);
		if(slot != null) {
			slot.Amount = amount;
			SetLabels(slot);
		}
	}

	void SetLabels (Ammo slot) {
		// An amount of -1 hides the amount object instead of showing a number, while zero turns
		// the label red.
		if(slot.Amount != -1) {
			slot.Label.text = slot.Amount.ToString();
			slot.Label.color = slot.Amount == 0 ? Color.red : Color.white;
		}

		else {
			slot.AmountObject.SetActive(false);
		}
	}

	void OnClick (int index) {

		var slot = AmmoSlots[index];

		if(slot == null) { 
			Debug.LogError("Ammo slots gone wrong");
			return; 
		} 
		// A click on an empty slot is ignored unless that slot is Cannonball.
		if(slot.Amount == 0 && slot.Type != ProjectileType.Cannonball) { 
			return; 
		}

		if(slot.Type == ProjectileType.MortarBall) {
			EventManager.UseSpecialWeapon(ProjectileType.MortarBall);
			slot.Button.gameObject.GetComponent<Image>().color = Color.red;
		}

		else {
			// Choosing any ammo other than mortar resets the image colour of the slot at index 4,
			// so the list needs at least five entries.
			AmmoSlots[4].Button.gameObject.GetComponent<Image>().color = Color.white;
		}

		MainFireButton.Type = slot.Type;
		MainFireButton.Icon.sprite = slot.Icon.sprite;

		EventManager.AmmoTypeChanged(slot.Type);
	}
	
	public void OnFireButton() {
		EventManager.FireInput();
	}
}
