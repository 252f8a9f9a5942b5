/*
 * Shows or hides equipment slots to match a slot count, pulls items out of slots that get hidden,
 * and highlights the slots a proposed count change would add or remove. SetSlotAmount stores the
 * count in curSlots, and PreviewSlotAmount and ResetSlotPreview both read it, so every preview is
 * relative to the last count that was set.
 */
using System.Collections.Generic;
using WelbeVel.Equipment;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;
using WelbeVel;

public class EquipmentCategory : ItemCategory
{
    /// <summary>
    /// Slot count from the last SetSlotAmount call; zero until that call is made.
    /// </summary>
    int curSlots;
    public override void Initialize(int amount, ItemData[] items, Transform _dragPart)
    {
        base.Initialize(amount, items, _dragPart);
    }

    public override List<ItemData> SetSlotAmount(int amount)
    {
        List<ItemData> replacedEquipments = new List<ItemData>();
        int slotCount = slots.Length;
        ItemSlot slot;
        bool toggleActive = false;
        for (int i = 0; i < slotCount; i++)
        {
            slot = slots[i];
            // Slots at index amount and above are hidden. With 5 slots and amount 3, slots 3 and 4
            // are hidden, and any non-empty item in them is returned.
            toggleActive = i < amount;

            slot.gameObject.SetActive(toggleActive);

            if (!toggleActive && slot.CurItem != null && !slot.CurItem.IsEmpty)
            {
                // Remove item
                replacedEquipments.Add(slot.CurItem);
                slot.Reset();
            }
        }
        curSlots = amount;
        return replacedEquipments;
    }

    public override void PreviewSlotAmount(int amount)
    {
        int slotCount = slots.Length;
        // amount is a change relative to curSlots. With curSlots 3, an amount of 2 previews slots
        // 3 and 4, an amount of -1 previews slot 2, and an amount of 0 previews nothing.
        int newEquipment = curSlots + amount;

        if (newEquipment > curSlots)
        {
            for (int i = 0; i < slotCount; i++)
            {
                if (i >= curSlots && i < newEquipment)
                {
                    slots[i].TogglePreview(true, true);
                }
            }
        }
        else
        {
            for (int i = 0; i < slotCount; i++)
            {
                if (i >= newEquipment && i < curSlots)
                {
                    slots[i].TogglePreview(true, true);
                }
            }
        }
    }

    public override void ResetSlotPreview()
    {
        int slotCount = slots.Length;
        for (int i = 0; i < slotCount; i++)
        {
            // The second argument is true only for slots below curSlots.
            slots[i].TogglePreview(false, i < curSlots);
        }
    }
}
