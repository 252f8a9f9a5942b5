/*
 * Drives the buy button for the ship selected in a GarageMenu: shows the scaled purchase price,
 * decides visibility from the ship's unlock rule, and on click asks the menu to buy with its
 * currency type, passing a world position for the gold effect. It hides itself on any purchase
 * event. Menu events are subscribed in Awake and dropped in OnDestroy, so it keeps listening while
 * inactive.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.UI;
using WelbeVel.Garage;

namespace WelbeVel.Garage {
	[RequireComponent(typeof(UIButton))]
	public class ShopBuyButton : MonoBehaviour {
		
		public CurrencyType CurrencyType = CurrencyType.SoftCurrency;
		public Text CurrencyText;
		public GarageMenu GarageMenu;
		public Transform GoldFxOffset;
		protected UIButton button;
		
		protected virtual void Awake () {
			
			button = GetComponent<UIButton>();
			button.onClick.AddListener(OnClick);
			
			GarageMenu.OnItemChanged += OnItemChanged;
			GarageMenu.OnItemPurchased += OnItemPurchased;
		}
		
		protected virtual void Start() {
			
			OnItemChanged();
		}

		protected virtual void OnDestroy()
		{
			GarageMenu.OnItemChanged -= OnItemChanged;
			GarageMenu.OnItemPurchased -= OnItemPurchased;
		}

		protected void OnClick()
		{
			// GoldFxOffset is optional; the button's own transform is used without it.
			Transform useOffset = GoldFxOffset != null ? GoldFxOffset : transform;

			GarageMenu.BuyItem(CurrencyType, useOffset.position);
		}
		
		protected virtual void OnItemPurchased(GaragePlayer garagePlayer)
		{
			// Because the subscriptions outlive deactivation, the next selection change can show
			// the button again through SetVisible.
			gameObject.SetActive(false);
		}

		protected virtual void SetVisible()
		{
			PlayerShipData playerShipData = GarageMenu.CurrentItem.PlayerShipData;
			
			// Visible only for a locked ship bought with currency: None needs it locked;
			// LevelRequired also needs the menu's save level at least LevelRequired and hides
			// without MenuData; TreasureRequired needs its requirement met; Unlocked and IAPOnly
			// hide it.
			switch(playerShipData.UnlockType) {
				
			case UnlockType.None:
				gameObject.SetActive(GarageMenu.CurrentItem.ShipSaveStats.Unlocked == false);
				break;
			case UnlockType.Unlocked:
				gameObject.SetActive(false);
				break;
			case UnlockType.IAPOnly:
				gameObject.SetActive(false);
				break;
			case UnlockType.LevelRequired:
				
				if (GarageMenu.MenuData != null) {

					gameObject.SetActive(GarageMenu.CurrentItem.ShipSaveStats.Unlocked == false && GarageMenu.MenuData.SaveData.Level >= playerShipData.LevelRequired);

				} else {

					gameObject.SetActive(false);
				}
				
				break;
			case UnlockType.TreasureRequired:
				gameObject.SetActive(GarageMenu.CurrentItem.ShipSaveStats.Unlocked == false && GarageMenu.CurrentItem.TreasureRequirementMet());
				
				break;
			}
		}
		
		protected virtual void OnItemChanged()
		{
			// SetVisible runs only inside this check, so without CurrencyText or a selected ship
			// the button keeps its current visibility.
			if (CurrencyText != null && GarageMenu.CurrentItem != null && GarageMenu.CurrentItem.PlayerShipData != null)
			{
				PlayerShipData playerShipData = GarageMenu.CurrentItem.PlayerShipData;
				GlobalStats globalStats = Database.Instance.GlobalStats;
				// The ship's PurchaseCost is scaled by the global CombinedPurchaseCost and
				// rounded, e.g. 1000 × 1.5 gives 1500.
				int purchaseCost = Mathf.RoundToInt(globalStats.CombinedPurchaseCost * playerShipData.PurchaseCost);
				
				CurrencyText.text = Utility.UtilityFunctions.ConvertToMoney(purchaseCost);
				
				SetVisible();
			}
		}
	}
}
