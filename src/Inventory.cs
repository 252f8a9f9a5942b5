/*
 * Abstract base for inventories made of slots. Subclasses supply InventorySlots and maxWeight, and
 * the base maps the item list onto the slots by position: item i goes into slot i, and any
 * leftover slots are reset. Initialize also sets each slot's click callback, index and capacity,
 * then keeps its own list of the items in curItems. RedrawSlots refreshes the slots from curItems
 * after a subclass edits that list. Slot clicks are passed on through the OnSlotClicked event.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public abstract class Inventory : MonoBehaviour
{

    public event EventManager.GenericDelegate<InventorySlot> OnSlotClicked;
    protected ScrollRect scrollRect;

    public InventoryType InventoryType;
    protected int maxWeight;
    [HideInInspector]
    public InventorySlot receivingSlot;

    protected List<InventoryItem> curItems;

    /// <summary>
    /// Returns the live slot list itself, not a copy, so changes made through it affect this
    /// inventory.
    /// </summary>
    public System.Collections.Generic.List<InventorySlot> InventorySlotsClone
    {
        get { return InventorySlots; }
    }

    public int MaxWeight
    {
        get { return maxWeight; }
    }

    public List<InventoryItem> GetItems
    {
        get { return curItems; }
    }
    public abstract void SetAccountData();

    protected List<InventorySlot> InventorySlots = new List<InventorySlot>();

    protected virtual void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
        // A normalized vertical position of 1 is the top, so the list reopens scrolled to its
        // start.
        scrollRect.verticalNormalizedPosition = 1;
    }

    public virtual void Initialize(InventoryItem[] items)
    {
        int itemCount = 0;
        if(items != null)
        {
            itemCount = items.Length;
        }
        else
        {
            Debug.LogError("Items cannot be null");
        }

        for(int i = 0, count = InventorySlots.Count; i < count; i++)
        {
            InventorySlot slot = InventorySlots[i];
            slot.Callback = OnSlotClick;
            slot.IndexNum = i;
            slot.MaxAmount = maxWeight;

            // Items beyond the slot count stay in curItems but get no slot.
            if(i < itemCount)
            {
                slot.Initialize(items[i], 0);
            }
            else
            {
                slot.ResetSlot();
            }
        }
        curItems = items.ToList<InventoryItem>();
    }

    public virtual void RedrawSlots()
    {
        int slotsCount = InventorySlots.Count;//mag nooit aan veranderen
        int itemsCount = curItems.Count;
        for(int i = 0; i < slotsCount; i++)
        {
            InventorySlot slot = InventorySlots[i];						

            if(i < itemsCount)
            {
                slot.Initialize(curItems[i], 0);
            }
            else
            {
                slot.ResetSlot();
            }
        }
    }

    public virtual void ReceiveItem(ItemType item, int amount, out bool success, out int amountBack)
    {
        // The first slot whose Type matches is used. If none matches, nothing is stored and the
        // whole amount comes back: 10 in, 10 out.
        receivingSlot = FindSlot(item);

        if(receivingSlot != null)
        {
            receivingSlot.ReceiveAmount(amount, out success, out amountBack);
        }
        else
        {
            success = false;
            amountBack = amount;
        }
    }

    public virtual void DeductAmount(InventoryItem type, int amount)
    {
    }

    public virtual void DeductAmount(InventoryItem type, InventorySlot slot, int amount)
    {
        bool success = false;
        int amountBack;

        slot.DeductAmount(amount, out success, out amountBack);
        slot.SetCapacity();
    }

    public virtual void OnSlotClick(InventorySlot inventorySlot)
    {
        if(OnSlotClicked != null) OnSlotClicked(inventorySlot);
    }

    public virtual int GetAvailableSpaceLeft(ItemType item)
    {
        // Subclasses are expected to override this; the base reports an error and offers no space.
        Debug.LogError("This should be overridden");
        return 0;
    }

    protected virtual InventorySlot FindSlot(ItemType item)
    {

        return InventorySlots.Find(x => x.Type == item);
    }

    public virtual int GetMaxSlotsCount()
    {
        return 0;
    }
}
