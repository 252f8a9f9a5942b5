/*
 * Holds the cargo of the defeated enemy ship, replacing the given items with the current enemy's
 * cargo when one is set. During initialization every item of type None is treated as gold. Its
 * amount moves into GoldReward, and the item leaves both the slots and the item list, so only
 * goods that can be taken remain.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DefeatedShipInventory : ShipInventory
{
    public int GoldReward = 0;

    private bool succes = false;
    private int amount = 0;

    protected override void Start()
    {
        WarehouseEvents.RegisterWarehouseInventory(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        WarehouseEvents.RegisterWarehouseInventory(this);
    }

    public override void Initialize(InventoryItem[] items)
    {
        if(PlayerData.CurrentEnemy != null)
            items = System.Array.ConvertAll(PlayerData.CurrentEnemy.Cargo, x => new InventoryItem(x));

        base.Initialize(items);

        //go through all the items you can take from the burning ship...
        //get all the gold...
        for(int i = 0; i < InventorySlots.Count; i++)
        {
            // ItemType.None is taken as gold.
            if(InventorySlots[i].Type == ItemType.None)
            {
                GoldReward += InventorySlots[i].CurrentAmount;
                InventorySlots[i].ResetSlot();
                FreeSlots.Add(InventorySlots[i]);
            }
        }
        //... and take it away from the Inventory
        for(int i = 0; i < curItems.Count; i++)
        {
            if(curItems[i].Type == ItemType.None)
            {
                curItems.RemoveAt(i);
                // Stepping back after RemoveAt stops the element that slid into index i from being
                // skipped, so two None items in a row are both removed.
                i--;
            }
        }
        RedrawSlots();
    }

    public override int GetAvailableSpaceLeft(ItemType item)
    {
        return InventoryBehaviour.GetAvailableSpaceLeft(curItems, item, true, maxWeight, shipInventorySpace);
    }

    public override void SetAccountData()
    {
    }
}
