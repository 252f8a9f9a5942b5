/*
 * Special-offer button for the ship currently selected in the garage menu. It follows GarageMenu
 * item changes, subscribes to the selected ship's stat changes and sets the product from that
 * ship's IAP id. It shows itself only while the ship is locked and a product id exists. The
 * IAPOnly flag decides whether it serves IAP-only ships or all other unlock types. A linked
 * ShipPack button receives the same product and follows the locked state.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.Garage;
using WelbeVel.IAP.SpecialOffers.UI;

public class IAPShopButton : IAPButtonSpecialOffer
{
    [Header("IAPShop")]
    public ShipPack IAPCurrencyButton;
    public GarageMenu GarageMenu;
    public bool IAPOnly = false;

    protected GaragePlayer _currentItem;

    protected override void Awake()
    {
        base.Awake();
        // Subscribed for the object's whole lifetime, not just while enabled, and removed in
        // OnDestroy.
        GarageMenu.OnItemChanged += OnItemChanged;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        GarageMenu.OnItemChanged -= OnItemChanged;
        if (_currentItem != null)
        {
            _currentItem.OnShipStatsChanged -= OnShipStatsChanged;
        }
    }

    /// <summary>
    /// Re-reads the selected ship each time the button becomes enabled.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        OnItemChanged();
    }

    /// <summary>
    /// Both overloads forward the product to IAPCurrencyButton so the two buttons stay on the same
    /// product.
    /// </summary>
    public override void SetProduct(string id)
    {
        base.SetProduct(id);
        if (IAPCurrencyButton != null)
        {
            IAPCurrencyButton.SetProduct(id);
        }
    }

    public override void SetProduct(WelbeVel.IAP.Products.IAPProduct product)
    {
        base.SetProduct(product);
        if (IAPCurrencyButton != null)
        {
            IAPCurrencyButton.SetProduct(product);
        }
    }

    /// <summary>
    /// True only when every upgrade slot is level 4 or higher. A ship with no slots also counts as
    /// fully upgraded.
    /// </summary>
    protected bool IsFullyUpgraded()
    {
        var stats = GarageMenu.CurrentItem.ShipSaveStats;
        foreach (var upgradeSlot in stats.Upgrades)
        {
            if (upgradeSlot.Level < 4) return false;
        }

        return true;
    }

    protected void OnShipStatsChanged()
    {
        var playerShipData = GarageMenu.CurrentItem.PlayerShipData;
        bool unlocked = true;
        if (IAPProduct != null)
        {
            // A purchased product counts as unlocked even if the ship's save data does not say so
            // yet.
            unlocked = IAPProduct.IsPurchased || GarageMenu.CurrentItem.ShipSaveStats.Unlocked;
        }
        else
        {
            unlocked = GarageMenu.CurrentItem.ShipSaveStats.Unlocked;
        }

        if (IAPOnly)
        {
            gameObject.SetActive(!unlocked && playerShipData.UnlockType == UnlockType.IAPOnly && ProductId != string.Empty);
        }
        else
        {
            gameObject.SetActive(!unlocked && playerShipData.UnlockType != UnlockType.IAPOnly && ProductId != string.Empty);
        }
        if (IAPCurrencyButton != null)
        {
            IAPCurrencyButton.gameObject.SetActive(!unlocked && ProductId != string.Empty);
        }
    }

    /// <summary>
    /// Unsubscribes from the previously selected ship before subscribing to the new one, so only
    /// the current ship's stat changes refresh the button. Nothing happens when no ship is
    /// selected.
    /// </summary>
    protected void OnItemChanged()
    {
        if (_currentItem != null)
        {
            _currentItem.OnShipStatsChanged -= OnShipStatsChanged;
        }

        if (GarageMenu.CurrentItem != null)
        {
            _currentItem = GarageMenu.CurrentItem;
            _currentItem.OnShipStatsChanged += OnShipStatsChanged;

            string id = _currentItem.PlayerShipData.IAPId;
            SetProduct(id);

            OnShipStatsChanged();
        }
    }
}
