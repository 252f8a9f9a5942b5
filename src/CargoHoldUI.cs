/*
 * Shows the ship's cargo as a pooled list of InventorySlot views under Content, and rebuilds it
 * whenever an item amount or the current ship changes. OnChanged fills one slot per real item,
 * then blank slots up to the ship's inventory space, and hides any pooled slots beyond that. Slots
 * are created only when the pool runs short and are reused after that.
 */
using UnityEngine;
using System.Collections.Generic;
using WelbeVel.UI;
using WelbeVel;
using WelbeVel.Utility;

public class CargoHoldUI : MonoBehaviour
{
    public Transform Content;
    public InventorySlot InventorySlot;

    protected List<InventorySlot> _inventorySlot = new List<InventorySlot>();


    /// <summary>
    /// Returns the pooled slot at index, or instantiates and registers a new one when index has
    /// reached the pool size. Callers request consecutive indices from zero, so a new slot always
    /// lands at the requested index. Every returned slot is reset and activated.
    /// </summary>
    protected InventorySlot GetHubResourceItem(int index)
    {
        InventorySlot ResourceItem = null;
        if (index < _inventorySlot.Count)
        {
            ResourceItem = _inventorySlot[index];
        }
        else
        {
            ResourceItem = Instantiate(this.InventorySlot, Content);

            UtilityFunctions.ResetLocalRectTransform((RectTransform)ResourceItem.transform);

            _inventorySlot.Add(ResourceItem);
        }

        ResourceItem.ResetSlot();
        ResourceItem.gameObject.SetActive(true);

        return ResourceItem;
    }

    protected virtual void OnEnable()
    {
        HubEvents.OnItemAmountChanged += HubEvents_OnItemAmountChanged;
        Account.Instance.CurrentShipId.OnChanged += OnChanged;

        // Refreshes at once so the view is correct on enable without waiting for an event.
        OnChanged();
    }


    protected virtual void OnDisable()
    {
        HubEvents.OnItemAmountChanged -= HubEvents_OnItemAmountChanged;
        Account.Instance.CurrentShipId.OnChanged -= OnChanged;
    }

    void HubEvents_OnItemAmountChanged(InventoryType item1, ItemType item2)
    {
        OnChanged();
    }

    protected virtual void OnChanged()
    {
        List<InventoryItem> inventoryItems = Account.Instance.ShipInventory.Property;

        // Cargo capacity from upgrades, rounded up; for example, 12.2 becomes 13.
        int max = Mathf.CeilToInt(Account.Instance.CalcUpgrade(UpgradeSlotType.Cargo));
        int index = 0;
        for (int i = 0; i < inventoryItems.Count; i = i + 1)
        {
            InventoryItem item = inventoryItems[i];

            if(item.Type == ItemType.COUNT || item.Type == ItemType.None)
            {
                continue;
            }

            InventorySlot itemSlot = GetHubResourceItem(index);
            index++;

            itemSlot.MaxAmount = max;
            itemSlot.Initialize(item, 0);
        }


        InventoryItem newInventoryItem = new InventoryItem();

        if (inventoryItems.Count == 0)
        {
            InventorySlot itemSlot = GetHubResourceItem(0);
            itemSlot.Initialize(newInventoryItem, 0);
        }

        // Fills blank slots from the item count up to the inventory space.
        for (int i = Account.Instance.GetShipInventorySpace(), count = index; count < i; count++)
        {
            InventorySlot itemSlot = GetHubResourceItem(index);
            index++;
            itemSlot.Initialize(newInventoryItem, 0);
        }

        // With 3 items and 5 spaces, slots 0-2 hold items, 3-4 are blank, and every pooled slot
        // from index 5 up is hidden.
        for (int i = index; i < _inventorySlot.Count; i++)
        {
            InventorySlot itemSlot = _inventorySlot[i];
            itemSlot.gameObject.SetActive(false);
        }
    }
}
