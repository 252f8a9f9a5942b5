/*
 * Sets the health bar once at Awake from the player's health modifier. While enabled, it redraws
 * the cargo bar from ship inventory use on each inventory update.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;

public class PlayerStatsUI : MonoBehaviour
{
    [SerializeField]
    private Image healthBar;  //individual player health

    [SerializeField]
    private Image crewBar;  //entire team bar.

    [SerializeField]
    private Image cargoBar;

    float cargoSlots;

    float maxCrew;

    private void Awake()
    {
        cargoSlots = Singleton<Account>.Instance.GetShipInventorySpace();

        OnInventoryUpdated();

        healthBar.fillAmount = PlayerData.GetHealthModifier();
    }

    void OnEnable()
    {
        HubEvents.OnInventoryUpated += OnInventoryUpdated;
    }

    void OnDisable()
    {
        HubEvents.OnInventoryUpated -= OnInventoryUpdated;
    }

    void OnInventoryUpdated()
    {
        // The bar shows free space: 3 items in 12 slots gives 1 - 0.25 = 0.75, and clamping keeps
        // the bar at 0 once the hold is over capacity.
        cargoBar.fillAmount = 1 - Mathf.Clamp01(Singleton<Account>.Instance.ShipInventory.Property.Count / cargoSlots);
    }
}
