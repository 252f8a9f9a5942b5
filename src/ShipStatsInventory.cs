/*
 * Shows the stats of the account's current ship rather than a menu selection, finding the garage
 * menu registered under "Shop" in Start. OnAccountChanged rebinds OnShipStatsChanged to the
 * GaragePlayer matching the current ship id, dropping the previous one, so a single ship is
 * subscribed at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.UI;
using WelbeVel.Garage;

public class ShipStatsInventory : ShipStatsBaseUI {
	
	protected GarageMenu _garageMenu;
	protected GaragePlayer _CurrentGaragePlayer;

	protected virtual void Start () {
		
		_garageMenu = ItemSelect<GaragePlayer>.GetInstance("Shop") as GarageMenu;
		
		UpdateSlider();
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		
		if (_CurrentGaragePlayer != null) {
			_CurrentGaragePlayer.OnShipStatsChanged -= UpdateSlider;	
			_CurrentGaragePlayer = null;
		}
	}
	
	protected override void OnAccountChanged()
	{
		// OnEnable runs before Start, so the first call arrives while _garageMenu is still null
		// and returns here.
		if (_garageMenu == null || 
			_garageMenu.Items == null || 
			_garageMenu.Items.Count == 0)
		{
			return;
		}
		
		GaragePlayer garagePlayer = _garageMenu.GetItem(Account.Instance.CurrentShipId.Property);
		UpdateSlider();
		
		if (garagePlayer == _CurrentGaragePlayer) {
		
			return;
		}
		
		if (_CurrentGaragePlayer != null) {
			
			_CurrentGaragePlayer.OnShipStatsChanged -= UpdateSlider;	
		}
		
		garagePlayer.OnShipStatsChanged += UpdateSlider;
		_CurrentGaragePlayer = garagePlayer;
	}
	
	protected virtual void UpdateSlider()
	{
		UpdateSlider(Account.Instance.CurrentShipSaveData, Account.Instance.CurrentPlayerShipData);
	}
}
