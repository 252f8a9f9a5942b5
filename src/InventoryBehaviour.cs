using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The stacking rules of the two inventories. The hub warehouse keeps one entry per ItemType (in
/// enum order, ItemType.None included), each capped at the warehouse stack size. The ship hold
/// keeps stacks of at most maxStackSize units each, in at most maxSlots slots; a type may fill
/// several slots. An add that does not fit is cut off.
/// </summary>
public static class InventoryBehaviour
{
    public static List<InventoryItem> EmptyHubInventory()
    {
        List<InventoryItem> items = new List<InventoryItem>();
        for (int i = 0; i < (int)ItemType.COUNT; i++)
        {
            items.Add(new InventoryItem((ItemType)i, 0));
        }
        return items;
    }

    /// <summary>
    /// Brings a loaded hub list back to one entry per type in enum order: duplicates are merged,
    /// missing types added at 0, nulls and unknown types dropped.
    /// </summary>
    public static void RepairWarehouseInventory(List<InventoryItem> items)
    {
        List<InventoryItem> repaired = EmptyHubInventory();
        foreach (InventoryItem item in items)
        {
            if (item != null && item.Type >= 0 && item.Type < ItemType.COUNT)
            {
                repaired[(int)item.Type].Amount += item.Amount;
            }
        }
        items.Clear();
        items.AddRange(repaired);
    }

    public static float GetInventoryAmount(List<InventoryItem> items, ItemType type)
    {
        float amount = 0;
        if (items == null) return amount;
        foreach (InventoryItem item in items)
        {
            if (item != null && item.Type == type)
            {
                amount += item.Amount;
            }
        }
        return amount;
    }

    public static int GetAvailableSpaceLeft(List<InventoryItem> items, ItemType type, bool shipInventory, int maxStackSize, int maxSlots = 0)
    {
        if (!shipInventory)
        {
            return Mathf.Max(maxStackSize - Mathf.RoundToInt(GetInventoryAmount(items, type)), 0);
        }

        int space = 0;
        foreach (InventoryItem item in items)
        {
            if (item != null && item.Type == type && item.Amount > 0)
            {
                space += Mathf.Max(maxStackSize - Mathf.RoundToInt(item.Amount), 0);
            }
        }
        return space + Mathf.Max(maxSlots - UsedSlots(items), 0) * Mathf.Max(maxStackSize, 0);
    }

    public static void AddInventoryItem(List<InventoryItem> items, ItemType type, int amount, int maxStackSize, bool shipInventory = false, int maxSlots = 0)
    {
        if (amount <= 0) return;

        if (!shipInventory)
        {
            InventoryItem entry = items.Find(x => x != null && x.Type == type);
            if (entry == null)
            {
                entry = new InventoryItem(type, 0);
                items.Add(entry);
            }
            entry.Amount = Mathf.Min(entry.Amount + amount, Mathf.Max(maxStackSize, (int)entry.Amount));
            return;
        }

        // Top up the stacks already holding this type, then open new slots while there are any.
        foreach (InventoryItem item in items)
        {
            if (amount <= 0) return;
            if (item == null || item.Type != type || item.Amount <= 0 || item.Amount >= maxStackSize) continue;
            int add = Mathf.Min(amount, maxStackSize - Mathf.RoundToInt(item.Amount));
            item.Amount += add;
            amount -= add;
        }

        while (amount > 0 && maxStackSize > 0 && UsedSlots(items) < maxSlots)
        {
            int add = Mathf.Min(amount, maxStackSize);
            items.Add(new InventoryItem(type, add));
            amount -= add;
        }
    }

    /// <summary>
    /// Takes up to amount of the type away; on the ship the last stacks go first and emptied stacks
    /// are removed, the hub keeps its entry at 0.
    /// </summary>
    public static void DeductInventoryItem(List<InventoryItem> items, ItemType type, int amount, bool shipInventory)
    {
        for (int i = items.Count - 1; i >= 0 && amount > 0; i--)
        {
            InventoryItem item = items[i];
            if (item == null || item.Type != type) continue;

            int take = Mathf.Min(amount, Mathf.RoundToInt(item.Amount));
            item.Amount -= take;
            amount -= take;

            if (shipInventory && item.Amount <= 0)
            {
                items.RemoveAt(i);
            }
        }
    }

    static int UsedSlots(List<InventoryItem> items)
    {
        int used = 0;
        foreach (InventoryItem item in items)
        {
            if (item != null && item.Amount > 0 && item.Type != ItemType.None && item.Type != ItemType.COUNT)
            {
                used++;
            }
        }
        return used;
    }
}
