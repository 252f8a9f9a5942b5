/*
 * Shows the stats of the ship selected in a GarageMenu, refreshing when the selection, the account
 * or that ship's stats change. _garagePlayer holds the one ship whose OnShipStatsChanged is
 * subscribed, and the button opens the upgrade menu only for an unlocked ship.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;
using WelbeVel.UI;
using WelbeVel.Garage;

public class ShipStatsUI : ShipStatsBaseUI
{
    [Header("Ship Stats UI")]
    public GarageMenu GarageMenu;
    public UIButton Button;

    [Space]
    [MenuName]
    public string UpgradeMenu;

    protected GaragePlayer _garagePlayer;

    protected override void Awake()
    {
        base.Awake();

        if (Button != null)
        {
            Button.onClick.AddListener(OnClick);
        }
    }

    protected void OnClick()
    {
        if (GarageMenu == null || GarageMenu.CurrentItem == null)
        {
            return;
        }

        ShipStats shipstats = GarageMenu.CurrentItem.ShipSaveStats;

        if (shipstats != null && shipstats.Unlocked)
        {
            MenuManager.Instance.OpenMenu(UpgradeMenu, false, true);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (GarageMenu != null)
        {
            GarageMenu.OnItemChanged += OnItemChanged;

            OnItemChanged();
        }

        OnAccountChanged();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (GarageMenu != null)
        {
            GarageMenu.OnItemChanged -= OnItemChanged;
        }

        if (_garagePlayer != null)
        {
            // Cleared so the next OnEnable, through OnItemChanged, subscribes to the selected ship
            // afresh.
            _garagePlayer.OnShipStatsChanged -= UpdateSlider;
            _garagePlayer = null;
        }
    }

    protected override void OnAccountChanged()
    {
        UpdateSlider(GarageMenu.CurrentItem);
    }

    protected virtual void UpdateSlider()
    {
        UpdateSlider(GarageMenu.CurrentItem);
    }

    public void OnItemChanged()
    {
        // With nothing selected the current subscription is left in place.
        if (GarageMenu.CurrentItem == null)
        {
            return;
        }

        UpdateSlider(GarageMenu.CurrentItem);

        // Resubscribes only when the selection really changed, so the same ship is never
        // subscribed twice.
        if (_garagePlayer != GarageMenu.CurrentItem)
        {
            if (_garagePlayer != null)
            {
                _garagePlayer.OnShipStatsChanged -= UpdateSlider;
            }

            GarageMenu.CurrentItem.OnShipStatsChanged += UpdateSlider;
        }

        _garagePlayer = GarageMenu.CurrentItem;
    }
}
