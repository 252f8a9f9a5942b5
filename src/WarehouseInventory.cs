using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The hub (or port) warehouse as a slot list: one slot per good, each holding up to the
/// warehouse stack size. It registers as the warehouse side for the player's hold (ShipInventory);
/// a tapped slot sends its goods to the hold, as far as they fit.
/// </summary>
public class WarehouseInventory : Inventory
{
    protected Inventory _shipInventory;

    protected override void Awake()
    {
        base.Awake();
        InventorySlots.AddRange(GetComponentsInChildren<InventorySlot>(true));
        WarehouseEvents.OnRegisterShipInventory += OnRegisterShipInventory;
    }

    protected virtual void OnDestroy()
    {
        WarehouseEvents.OnRegisterShipInventory -= OnRegisterShipInventory;
    }

    protected virtual void Start()
    {
        WarehouseEvents.RegisterWarehouseInventory(this);
    }

    /// <summary>
    /// Takes the account's hub list; gold (ItemType.None) has no slot.
    /// </summary>
    public override void Initialize(InventoryItem[] items)
    {
        maxWeight = Account.Instance.WarehouseStackSize.Property;
        base.Initialize(items != null ? System.Array.FindAll(items, x => x != null && x.Type != ItemType.None && x.Type != ItemType.COUNT) : null);
    }

    public override int GetAvailableSpaceLeft(ItemType item)
    {
        return InventoryBehaviour.GetAvailableSpaceLeft(curItems, item, false, maxWeight);
    }

    public override void SetAccountData()
    {
        List<InventoryItem> items = new List<InventoryItem>(curItems);
        InventoryBehaviour.RepairWarehouseInventory(items);
        Account.Instance.HubInventory.Property = items;
    }

    public override void OnSlotClick(InventorySlot inventorySlot)
    {
        base.OnSlotClick(inventorySlot);
        if (_shipInventory != null)
        {
            ShipInventory.Move(this, _shipInventory, inventorySlot.Type, inventorySlot.CurrentAmount);
        }
    }

    /// <summary>
    /// A hold that registers after this warehouse is answered, so it learns this side too.
    /// </summary>
    protected virtual void OnRegisterShipInventory(Inventory inventory)
    {
        if (inventory == null || inventory == _shipInventory) return;
        _shipInventory = inventory;
        WarehouseEvents.RegisterWarehouseInventory(this);
    }
}
