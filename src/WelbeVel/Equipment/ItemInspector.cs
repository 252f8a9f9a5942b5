/*
 * Panel comparing the selected equipped item with the selected inventory item.
 * SetEquipmentSelection and SetInventorySelection fill the two slots and move a four-value state,
 * and SwitchState turns that state into the visible set of combine, equip, switch and unequip
 * buttons. The panel shows itself when the state leaves None and hides when it returns,
 * registering Close with EscapeHandler while shown. Button clicks and drops onto the equipment
 * slot are passed on through public actions, and virtual hooks let subclasses react to each step.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.UI;

namespace WelbeVel.Equipment
{
    public class ItemInspector : MonoBehaviour
    {
        /// <summary>
        /// BothSelected equals EquipmentSelected plus InventorySelected numerically, but the
        /// transitions below set each value explicitly.
        /// </summary>
        enum SelectionState
        {
            None = 0,
            EquipmentSelected = 1,
            InventorySelected = 2,
            BothSelected = 3
        }

        [Header("Base")]
        public ItemSlot SelectedEquipmentSlot;
        public ItemSlot SelectedInventorySlot;

        public System.Action OnCombine;
        public System.Action OnEquip;
        public System.Action OnUnequip;
        public System.Action OnReset;

        public System.Action OnCombineEntered;
        public System.Action OnCombineExited;

        public System.Action OnCombineOpened;

        public GameObject CombineButton;
        public GameObject EquipButton;
        public GameObject UnequipButton;
        public GameObject SwitchButton;
        public UIButton CloseButton;
        public Text CombinePrice;

        private SelectionState state;

        protected ItemData curEquipment, curInventory;

        private bool registered;

        protected virtual void Awake()
        {
            var btn = CombineButton.GetComponent<UIButton>();
            btn.onClick.AddListener(OnCombineClick);
            btn.onDown.AddListener(OnCombineDown);
            btn.onUp.AddListener(OnCombineUp);

            // Equip and Switch both raise OnEquip; each button object must carry a UIButton.
            EquipButton.GetComponent<UIButton>().onClick.AddListener(() => { if (OnEquip != null) OnEquip.Invoke(); });
            SwitchButton.GetComponent<UIButton>().onClick.AddListener(() => { if (OnEquip != null) OnEquip.Invoke(); });
            UnequipButton.GetComponent<UIButton>().onClick.AddListener(() => { if (OnUnequip != null) OnUnequip.Invoke(); });

            if (CloseButton != null)
            {
                CloseButton.onClick.AddListener(Close);
            }
        }

        protected virtual void OnEnable()
        {
            // Assigned, not added, so each enable replaces whatever drop handler the slot had.
            SelectedEquipmentSlot.OnDroppableStateChanged = OnEquipmentSlotDroppableStateChanged;
        }

        public virtual void Close()
        {
            // Listeners are told before the slots and selections are cleared; state is set to None
            // directly, so SwitchState does not run.
            if (OnReset != null)
                OnReset();

            SetActive(false);
            SelectedEquipmentSlot.Reset();
            SelectedInventorySlot.Reset();
            curEquipment = null;
            curInventory = null;
            state = SelectionState.None;
        }

        public void SetEquipmentSelection(ItemData item)
        {
            SelectedEquipmentSlot.UpdateItem(item);
            curEquipment = item;

            OnEquipmentSelected(item);

            // Only null counts as no equipment: an empty equipment item still counts as selected,
            // and SwitchState hides Unequip for it.
            if (item == null)
            {
                if (state == SelectionState.BothSelected)
                    SwitchState(SelectionState.InventorySelected);
                else if (state != SelectionState.InventorySelected)
                    SwitchState(SelectionState.None);
            }
            else
            {
                if (state == SelectionState.InventorySelected)
                    SwitchState(SelectionState.BothSelected);
                else if (state != SelectionState.BothSelected)
                    SwitchState(SelectionState.EquipmentSelected);
                else
                    SwitchState(SelectionState.BothSelected);
            }
        }

        public void SetInventorySelection(ItemData item)
        {
            SelectedInventorySlot.UpdateItem(item);
            curInventory = item;

            OnInventorySelected(item);

            // Unlike the equipment side, an empty inventory item counts as no selection.
            if (item == null || item.IsEmpty)
            {
                if (state == SelectionState.BothSelected)
                    SwitchState(SelectionState.EquipmentSelected);
                else if (state != SelectionState.EquipmentSelected)
                    SwitchState(SelectionState.None);
            }
            else
            {
                if (state == SelectionState.EquipmentSelected)
                    SwitchState(SelectionState.BothSelected);
                else if (state != SelectionState.BothSelected)
                    SwitchState(SelectionState.InventorySelected);
                else
                    SwitchState(SelectionState.BothSelected);
            }
        }

        private void SwitchState(SelectionState _state)
        {
            // Shows the panel only on leaving None, so moving between the other states does not
            // register with EscapeHandler again.
            if (state == SelectionState.None && _state != SelectionState.None)
                SetActive(true);

            state = _state;

            // Every button is hidden first, and each case re-enables only the ones it needs.
            CombineButton.SetActive(false);
            EquipButton.SetActive(false);
            UnequipButton.SetActive(false);
            SwitchButton.SetActive(false);

            switch (state)
            {
                case SelectionState.None:
                    SetActive(false);
                    break;
                case SelectionState.EquipmentSelected:
                    UnequipButton.SetActive(!curEquipment.IsEmpty);
                    break;
                case SelectionState.InventorySelected:
                    break;
                case SelectionState.BothSelected:
                    // Both items are non-null here, since BothSelected is reached only after each
                    // setter has received a non-null item. Example: an empty equipment slot and an
                    // inventory item of its type show only Equip; a filled slot of the same type
                    // shows Combine, Switch and Unequip, and one of another type shows Combine and
                    // Unequip.
                    bool sameType = curEquipment.Type == curInventory.Type;
                    bool empty = curEquipment.IsEmpty;

                    if (!empty) SetCombinePrice();
                    CombineButton.SetActive(!empty);
                    EquipButton.SetActive(sameType && empty);
                    SwitchButton.SetActive(sameType && !empty);
                    UnequipButton.SetActive(!empty);
                    break;
            }
        }

        private void OnEquipmentSlotDroppableStateChanged(ItemSlot.DroppableContainerState state)
        {
            switch (state)
            {
                case ItemSlot.DroppableContainerState.None:
                    OnEquipmentObjectExited();
                    if (OnCombineExited != null)
                        OnCombineExited();
                    break;
                case ItemSlot.DroppableContainerState.ObjectEntered:
                    // Entering counts as a combine target only when a non-empty item is equipped
                    // and an inventory item is selected; leaving always raises OnCombineExited,
                    // and ObjectInside is ignored.
                    if (curEquipment != null && !curEquipment.IsEmpty && curInventory != null)
                    {
                        OnEquipmentObjectEntered();
                        if (OnCombineEntered != null)
                            OnCombineEntered();
                    }
                    break;
            }
        }

        private void SetCombinePrice()
        {
            CombinePrice.text = curInventory.GetPrice().ToString();
        }

        protected virtual void OnCombineDown() { }

        protected virtual void OnCombineUp() { }

        protected virtual void OnCombineClick()
        {
            if (OnCombine != null) OnCombine.Invoke();
        }

        private void SetActive(bool state)
        {
            // The registered flag keeps Close from being registered twice; hiding unregisters it.
            if(state && !registered)
            {
                EscapeHandler.Instance.Register(15, Close);
                registered = true;
            } 
            else if(registered)
            {
                EscapeHandler.Instance.UnRegister(15);
                registered = false;
            }
            gameObject.SetActive(state);
        }

        /// <summary>
        /// Empty hooks called from the selection setters and the drop handler, for subclasses to
        /// override.
        /// </summary>
        protected virtual void OnEquipmentSelected(ItemData item) { }

        protected virtual void OnInventorySelected(ItemData item) { }

        protected virtual void OnEquipmentObjectEntered() { }

        protected virtual void OnEquipmentObjectExited() { }
    }
}
