using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's hold on the warehouse, port and loot screens: slots are the InventorySlots under
/// this object, each holding at most the cargo upgrade, and as many as the ship's inventory space.
/// It pairs with the inventory that registers as warehouse (the hub or port warehouse, or the
/// beaten ship's hold while boarding): a tapped slot moves its goods across, as far as they fit,
/// and so do Take All (boarding) and Transfer All (port). Moves with a warehouse are saved to the
/// account; loot taken from a beaten ship is granted when the mission ends.
/// </summary>
public class ShipInventory : Inventory
{
    protected int shipInventorySpace;
    /// <summary>
    /// Slots emptied by a subclass (the beaten ship's gold slots).
    /// </summary>
    protected List<InventorySlot> FreeSlots = new List<InventorySlot>();
    /// <summary>
    /// Where this hold's goods go: the registered warehouse side, or, for a beaten ship's hold,
    /// the player's hold.
    /// </summary>
    protected Inventory _partner;

    protected override void Awake()
    {
        base.Awake();
        InventorySlots.AddRange(GetComponentsInChildren<InventorySlot>(true));
        WarehouseEvents.OnRegisterWarehouseInventory += OnRegisterInventory;
        WarehouseEvents.OnRegisterShipInventory += OnRegisterInventory;
        WarehouseEvents.OnBoardingTakeAll += TakeAll;
        WarehouseEvents.OnTransferAllToWarehouse += TransferAll;
    }

    protected virtual void OnDestroy()
    {
        WarehouseEvents.OnRegisterWarehouseInventory -= OnRegisterInventory;
        WarehouseEvents.OnRegisterShipInventory -= OnRegisterInventory;
        WarehouseEvents.OnBoardingTakeAll -= TakeAll;
        WarehouseEvents.OnTransferAllToWarehouse -= TransferAll;
    }

    protected virtual void Start()
    {
        WarehouseEvents.RegisterShipInventory(this);
    }

    public override void Initialize(InventoryItem[] items)
    {
        maxWeight = Mathf.CeilToInt(Account.Instance.CalcUpgrade(UpgradeSlotType.Cargo));
        shipInventorySpace = Account.Instance.GetShipInventorySpace();
        base.Initialize(items);
    }

    public override int GetAvailableSpaceLeft(ItemType item)
    {
        return InventoryBehaviour.GetAvailableSpaceLeft(curItems, item, true, maxWeight, shipInventorySpace);
    }

    public override int GetMaxSlotsCount()
    {
        return shipInventorySpace;
    }

    public override void SetAccountData()
    {
        Account.Instance.ShipInventory.Property = curItems.FindAll(x => x != null && x.Amount > 0);
    }

    public override void OnSlotClick(InventorySlot inventorySlot)
    {
        base.OnSlotClick(inventorySlot);
        if (_partner != null)
        {
            Move(this, _partner, inventorySlot.Type, inventorySlot.CurrentAmount);
        }
    }

    /// <summary>
    /// The hold takes the other side of whichever inventory registers, except itself; a beaten
    /// ship's hold only pairs with the player's hold.
    /// </summary>
    protected virtual void OnRegisterInventory(Inventory inventory)
    {
        if (inventory != null && inventory != this && !(inventory is DefeatedShipInventory && this is DefeatedShipInventory))
        {
            _partner = inventory;
        }
    }

    /// <summary>
    /// Boarding: everything that fits comes over from the beaten ship's hold.
    /// </summary>
    protected virtual void TakeAll()
    {
        if (this is DefeatedShipInventory || !(_partner is DefeatedShipInventory)) return;
        MoveAll(_partner, this);
    }

    /// <summary>
    /// Port: the whole hold goes to the warehouse, as far as it has room.
    /// </summary>
    protected virtual void TransferAll()
    {
        if (_partner is WarehouseInventory) MoveAll(this, _partner);
    }

    protected static void MoveAll(Inventory from, Inventory to)
    {
        for (int i = 0; i < (int)ItemType.COUNT; i++)
        {
            Move(from, to, (ItemType)i, Mathf.RoundToInt(InventoryBehaviour.GetInventoryAmount(from.GetItems, (ItemType)i)), false);
        }
        Moved(from, to, ItemType.COUNT);
    }

    /// <summary>
    /// Moves up to amount of one type from one inventory to the other, as far as it has room.
    /// </summary>
    internal static bool Move(Inventory from, Inventory to, ItemType type, int amount, bool finish = true)
    {
        if (from.GetItems == null || to.GetItems == null || type == ItemType.None || type == ItemType.COUNT) return false;

        amount = Mathf.Min(amount, Mathf.Min(Mathf.RoundToInt(InventoryBehaviour.GetInventoryAmount(from.GetItems, type)), to.GetAvailableSpaceLeft(type)));
        if (amount <= 0) return false;

        // Holds stack in slots; the warehouse keeps one entry per good.
        InventoryBehaviour.DeductInventoryItem(from.GetItems, type, amount, !(from is WarehouseInventory));
        InventoryBehaviour.AddInventoryItem(to.GetItems, type, amount, to.MaxWeight, !(to is WarehouseInventory), to.GetMaxSlotsCount());
        if (finish) Moved(from, to, type);
        return true;
    }

    /// <summary>
    /// Redraws both sides; between the hold and a warehouse the account is updated and told which
    /// goods changed (COUNT: all of them).
    /// </summary>
    static void Moved(Inventory from, Inventory to, ItemType type)
    {
        from.RedrawSlots();
        to.RedrawSlots();
        if (!(from is WarehouseInventory || to is WarehouseInventory)) return;

        from.SetAccountData();
        to.SetAccountData();
        for (int i = 0; i < (int)ItemType.COUNT; i++)
        {
            if (type == ItemType.COUNT || i == (int)type)
            {
                HubEvents.ItemChanged(InventoryType.ShipInventory, (ItemType)i);
                HubEvents.ItemChanged(InventoryType.HubInventory, (ItemType)i);
            }
        }
    }
}
