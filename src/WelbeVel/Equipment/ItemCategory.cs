/*
 * Builds a row of item slots from a prefab and keeps at most one of them selected, reporting the
 * choice through OnSlotSelect and OnSlotDeselect. Initialize creates the slots and wires each
 * slot's callbacks to handlers that know its index, and every method except Refresh expects it to
 * have run. Dragging a slot's item shows it on DragItem. While the dragged object overlaps slots,
 * their indices collect in SlotsEntered, and Update moves the selection to whichever of them is
 * nearer to dragPart than the current slot.
 */
using UnityEngine;
using UnityEngine.Events;

namespace WelbeVel.Equipment
{
    public class ItemCategory : MonoBehaviour
    {
        [System.Serializable]
        public class SelectEvent : UnityEvent<int>
        {
        }

        public ItemSlot Prefab;
        public Transform Container;

        public DragPart DragItem;

        public SelectEvent OnSlotSelect = new SelectEvent();

        public UnityEvent OnSlotDeselect = new UnityEvent();

        public System.Action<int> OnDragStarted;
        public System.Action OnDragEnded;

        /// <summary>
        /// Filled once by Initialize; index i matches items[i] in Refresh and UpdateItems.
        /// </summary>
        protected ItemSlot[] slots;

        private ItemSlot cs;

        protected ItemSlot curSlot
        {
            get { return cs; }
            set { cs = value; }
        }

        private Transform dragPart;

        /// <summary>
        /// Indices of slots the dragged object has entered and not yet left, each listed once.
        /// </summary>
        private System.Collections.Generic.List<int> SlotsEntered = new System.Collections.Generic.List<int>();

        public virtual void Initialize(int amount, ItemData[] items, Transform _dragPart)
        {
            // items must hold at least amount entries; each slot starts with items[i].
            slots = new ItemSlot[amount];
            dragPart = _dragPart;

            ItemSlot item;
            for (int i = 0; i < amount; i++)
            {
                item = Instantiate(Prefab, Container);
                item.UpdateItem(items[i]);
                slots[i] = item;

                // capture tempI in the lambda
                int tempI = i;
                // A for loop shares one i across iterations, so without the copy every handler
                // would see the final value, for example 5 after building five slots.
                item.OnSelectionChanged = () => OnSlotSelectionChanged(tempI);
                item.OnDroppableStateChanged = value => OnSlotDroppableStateChanged(tempI, value);
                item.OnDragStarted = delegate(UnityEngine.EventSystems.PointerEventData value) { DragStarted(value, tempI); };
                item.OnDragEnded = DragEnded;
                item.OnDragging = OnDrag;
            }
        }

        public void Refresh(ItemData[] items)
        {
            if (slots == null)
                return;

            int nSlots = slots.Length;
            for (int i = 0; i < nSlots; i++)
            {
                slots[i].UpdateItem(items[i]);
            }
        }

        public void ResetSelection()
        {
            if (curSlot != null)
            {
                curSlot.Deselect();
            }
            curSlot = null;
        }

        private void OnSlotSelectionChanged(int index)
        {
            var slot = slots[index];
            // A newly selected slot replaces the previous one, which is deselected first so only
            // one stays selected; a deselect clears the current slot.
            if (slot.Selected)
            {
                if (curSlot != null)
                    curSlot.Deselect();
                curSlot = slot;
                if (OnSlotSelect != null)
                    OnSlotSelect.Invoke(index);
            }
            else
            {
                curSlot = null;
                if (OnSlotDeselect != null)
                    OnSlotDeselect.Invoke();
            }
        }

        private void Update()
        {
            int nEntered = SlotsEntered.Count;
            // There is nothing to compare unless a drag is over at least one slot.
            if (nEntered == 0) return;

            // This local shadows the curSlot property, which the loop reaches through
            // this.curSlot.
            ItemSlot curSlot;
            int index;
            for (int i = 0; i < nEntered; i++)
            {
                index = SlotsEntered[i];
                curSlot = slots[index];
                if (this.curSlot == null) break;

                // Squared distances keep the same ordering as real distances without a square
                // root; the first entered slot closer than the current one takes over, and the
                // loop stops.
                var newDistance = (curSlot.transform.position - dragPart.position).sqrMagnitude;
                var oldDistance = (this.curSlot.transform.position - dragPart.position).sqrMagnitude;
                if (newDistance < oldDistance)
                {
                    SetCurSlot(curSlot, index);
                    break;
                }
            }
        }

        private void DragStarted(UnityEngine.EventSystems.PointerEventData eventData, int index)
        {
            var slot = slots[index];
            var item = slot.CurItem;

            // DragItem is given the slot's item before BeginDrag so the dragged visual matches the
            // slot.
            DragItem.UpdateItem(item);
            DragItem.BeginDrag(eventData);

            if (OnDragStarted != null)
                OnDragStarted.Invoke(index);
        }

        private void DragEnded()
        {
            if (OnDragEnded != null)
                OnDragEnded.Invoke();

            DragItem.EndDrag(null);
        }

        private void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            DragItem.Drag(eventData);
        }

        private void OnSlotDroppableStateChanged(int index, ItemSlot.DroppableContainerState state)
        {
            var slot = slots[index];
            switch (state)
            {
                case ItemSlot.DroppableContainerState.None:
                    SlotsEntered.Remove(index);
                    // The index is always dropped from SlotsEntered, but the selection is left
                    // alone when DragItem is inactive.
                    if (!DragItem.gameObject.activeSelf)
                        return;
                    if (curSlot == slot)
                    {
                        curSlot = null;
                        if (OnSlotDeselect != null)
                            OnSlotDeselect.Invoke();
                    }
                    slot.Deselect();
                    break;
                case ItemSlot.DroppableContainerState.ObjectEntered:
                    // Entering claims the selection only if none exists; choosing among several
                    // entered slots is left to the distance check in Update.
                    if (curSlot == null)
                    {
                        SetCurSlot(slot, index);
                    }

                    if (!SlotsEntered.Contains(index))
                        SlotsEntered.Add(index);

                    break;
                case ItemSlot.DroppableContainerState.ObjectInside:
                    // The slot is already current, so Select and OnSlotSelect are not repeated.
                    if (curSlot == slot)
                        return;
                    SetCurSlot(slot, index);
                    break;
            }
        }

        /// <summary>
        /// Unlike SetCurSlot, this selects without raising OnSlotSelect.
        /// </summary>
        public void SelectSlot(int index)
        {
            if (curSlot != null)
                curSlot.Deselect();

            curSlot = slots[index];
            curSlot.Select();
        }

        /// <summary>
        /// Deselects whichever slot is current; index is not read.
        /// </summary>
        public void DeselectSlot(int index)
        {
            if (curSlot != null)
                curSlot.Deselect();
        }

        private void SetCurSlot(ItemSlot item, int index)
        {
            if (curSlot != null)
                curSlot.Deselect();
            curSlot = item;
            curSlot.Select();

            if (OnSlotSelect != null)
                OnSlotSelect.Invoke(index);
        }

        public void UpdateItems(ItemData[] items)
        {
            int nSlots = slots.Length;
            for (int i = 0; i < nSlots; i++)
            {
                slots[i].UpdateItem(items[i]);
            }
        }

        public void UpdateSlot(int index, ItemData item)
        {
            slots[index].UpdateItem(item);
        }

        public void ForceQuitDragging(int index)
        {
            slots[index].ForceQuitDragging();
        }

        public virtual void SetCompatible(bool state, ItemData item)
        {
            int nSlots = slots.Length;
            for (int i = 0; i < nSlots; i++)
            {
                slots[i].SetCompatible(state, item);
            }
        }

        public virtual void SetComparison(bool state, ItemData item)
        {
            int nSlots = slots.Length;
            for (int i = 0; i < nSlots; i++)
            {
                slots[i].SetComparison(state, item);
            }
        }

        /// <summary>
        /// Returns null in this class, and the next two methods do nothing, so callers must handle
        /// a null list.
        /// </summary>
        public virtual System.Collections.Generic.List<ItemData> SetSlotAmount(int amount)
        {
            return null;
        }

        public virtual void PreviewSlotAmount(int amount)
        {
        }

        public virtual void ResetSlotPreview()
        {
        }
    }
}
