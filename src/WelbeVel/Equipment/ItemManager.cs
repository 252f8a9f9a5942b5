/*
 * Keeps the equipment screen in step: each Category pairs an equipment type with its slot UI, an
 * inventory list filtered from data and an equipped array. Start wires the item scroll, the
 * category switch menu, the inspector and every category's slots to handlers. Those handlers
 * record the current selection in shared fields: the inventory item, the equipped item, the slot
 * index and the source slot of a drag. Equip, Unequip and Combine move items between the inventory
 * lists and the equipped arrays, then call Refresh to redraw the scroll, the slots and the
 * inspector. Empty virtual hooks let subclasses react at each step.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;
using WelbeVel.UI;

namespace WelbeVel.Equipment
{
	public class ItemManager : MonoBehaviour
	{
		public Category[] Categories;

		public PartScroll ItemScroll;

		public UISwitchMenu CategorySwitchMenu;

		public ItemInspector Inspector;

		private bool isCombining;

		protected Category curEquipmentCategory;
		protected Category curInventoryCategory;


		protected ItemData curEquipmentItem;
		protected ItemData curInventoryItem;

		/// <summary>
		/// Start and GetEquippedItems index this table by each category's Type, so every configured
		/// type needs an entry or the dictionary lookup throws.
		/// </summary>
		protected Dictionary<EquipmentType, int> slotAmounts = new Dictionary<EquipmentType, int>()
		{
			{EquipmentType.Cannon, 6},
			{EquipmentType.Sail, 6},
			{EquipmentType.Hull, 1}
		};

		protected List<ItemData> data = new List<ItemData>();

		private int lastItemAmount = -1;

		#region Monobehaviour Callbacks

		/// <summary>
		/// Multi-touch is turned off while the screen is open; OnDisable sets it back to true, not
		/// to whatever value it had before.
		/// </summary>
		protected virtual void OnEnable()
		{
			Inspector.gameObject.SetActive(false);
			Input.multiTouchEnabled = false;
		}

		protected virtual void OnDisable()
		{
			// Records how many items there were when the screen closed.
			lastItemAmount = data.Count;

			Inspector.Close();

			Input.multiTouchEnabled = true;
		}

		protected virtual void Start()
		{
			ItemScroll.OnPartSelected = InventorySelected;
			ItemScroll.OnPartDeselected = InventoryDeselected;
			ItemScroll.OnDragStarted = InventoryDragStarted;
			ItemScroll.OnDragEnded = InventoryDragEnded;
			

			CategorySwitchMenu.OnIndexChanged.AddListener(CategoryIndexChanged);

			Inspector.OnCombine = Combine;
			Inspector.OnEquip = Equip;
			Inspector.OnUnequip = Unequip;
			Inspector.OnReset = OnInspectorReset;
			Inspector.OnCombineEntered = CombineEntered;
			Inspector.OnCombineExited = CombineExited;
			Inspector.OnCombineOpened = OnCombineOpened;

			// UpdateInventory runs inside the loop, so with three categories every category is
			// rebuilt three times.
			int len = Categories.Length;
			for (int i = 0; i < len; i++)
			{
				Category curCat = Categories[i];
				int amount = slotAmounts[curCat.Type];
				
				UpdateInventory();

				// The for-loop variable is shared by all iterations, so the lambdas capture this
				// per-iteration copy to keep the right category index.
				int tempI = i;
				curCat.Slots.Initialize(amount, curCat.Equipped, ItemScroll.DragItem.transform);
				curCat.Slots.OnSlotSelect.AddListener((int value) => 
				{
					EquipmentSelected(value, curCat, tempI);
				});
				curCat.Slots.OnSlotDeselect.AddListener(EquipmentDeselected);
				curCat.Slots.OnDragStarted = (int value) => 
				{
					EquipmentDragStarted(value, curCat, tempI);
				};
				curCat.Slots.OnDragEnded = EquipmentDragEnded;
			}
			// Shows the first category; this sets curInventoryCategory, which Refresh needs, and
			// it requires at least one category.
			CategoryIndexChanged(0);
		}

		protected virtual void UpdateInventory()
		{
			int len = Categories.Length;
			for (int i = 0; i < len; i++)
			{
				Category curCat = Categories[i];
				// Each call replaces the category's inventory with a new list filtered from data,
				// which discards any moves made directly on the old list.
				curCat.Inventory = data.FindAll(x => x.Type == curCat.Type);
				curCat.Equipped = GetEquippedItems(curCat.Type);
				curCat.Slots.Refresh(curCat.Equipped);
			}
		}

		public virtual void SetSlotAmount(EquipmentType type, int amount)
		{
			// An unknown type is ignored; only the first category with that type is changed.
			Category cat = Array.Find(Categories, x => x.Type == type);
			if (cat != null)
				cat.Slots.SetSlotAmount(amount);
		}
		#endregion

		protected virtual ItemData[] GetEquippedItems(EquipmentType type)
		{
			// The base version returns an all-null array sized by the slot count, for example 6
			// for cannons.
			return new ItemData[slotAmounts[type]];
		}
		

		protected virtual void Combine()
		{
			// The order of steps matters: the unequip hook fires before the upgrade, then the
			// inventory item's value is added to the equipped item, the consumed item is removed,
			// and finally the equip and combine hooks see the upgraded item.
			OnUnequip(curEquipmentItem);

			curEquipmentItem.Upgrade(curInventoryItem.GetValue());

			// The consumed item is kept here because InventoryDeselected sets curInventoryItem to
			// null.
			ItemData prevItem = curInventoryItem;
			curInventoryCategory.Inventory.Remove(curInventoryItem);
			RemoveItem(curInventoryItem);
			InventoryDeselected(null);

			Inspector.SetEquipmentSelection(curEquipmentItem);

			Refresh();
			OnEquip(null, curEquipmentItem);
			OnCombine(prevItem, curEquipmentItem);
		}

		protected virtual void RemoveItem(ItemData data)
		{

		}

		private void CombineEntered()
		{
			isCombining = true;
		}
		private void CombineExited()
		{
			isCombining = false;
		}

		protected virtual void Equip()
		{
			// eqItem is whatever occupies the target slot. When the item came from another slot
			// (sourceSlot set), the two are swapped. Example: dragging from slot 1 onto slot 4
			// holding B leaves B in slot 1. Otherwise B goes back to the inventory list.
			ItemData eqItem = curInventoryCategory.Equipped[curEquipmentIndex];
			if (sourceSlot != -1)
			{
				if (eqItem != null && eqItem.IsEmpty == false)
				{
					curInventoryCategory.Equipped[sourceSlot] = eqItem;
				}
				sourceSlot = -1;
			}
			else
			{
				if(eqItem != null && eqItem.IsEmpty == false)
					curInventoryCategory.Inventory.Add(eqItem);
			}

			curInventoryCategory.Equipped[curEquipmentIndex] = curInventoryItem;
			// When the item came from a slot it is not in the list, and List.Remove then just
			// returns false.
			curInventoryCategory.Inventory.Remove(curInventoryItem);

			curEquipmentItem = curInventoryItem;
			// The displaced item, or null, becomes the new inventory selection.
			curInventoryItem = eqItem;

			SetCompatibility(curEquipmentItem.Type, false);
			ItemScroll.ResetSelection();
			
			Refresh();
			OnEquip(eqItem, curEquipmentItem);
		}

		protected virtual void Unequip()
		{
			Category targetCat = curInventoryCategory;
			// The item is returned to the category of its own type, which can differ from the
			// category the scroll is showing.
			if (targetCat.Type != curEquipmentItem.Type)
			{
				targetCat = Array.Find(Categories, x => x.Type == curEquipmentItem.Type);
			}

			ItemData eqItem = targetCat.Equipped[curEquipmentIndex];
			if (eqItem != null && eqItem.IsEmpty == false)
			{
				targetCat.Inventory.Add(eqItem);
			}
			targetCat.Equipped[curEquipmentIndex] = null;
			targetCat.Slots.Refresh(targetCat.Equipped);


			curInventoryItem = curEquipmentItem;
			curEquipmentItem = null;

			Refresh();

			OnUnequip(eqItem);
		}

		protected virtual void OnInspectorReset()
		{
			if (curEquipmentCategory != null) //equipment slot clicked
			{
				curEquipmentCategory.Slots.ResetSelection();
			}

			if (curInventoryItem != null) //item clicked
			{
				SetCompatibility(curInventoryItem.Type, false);
			}

			// Both selections and the slot index are cleared; curEquipmentCategory is kept.
			ItemScroll.ResetSelection();
			
			curInventoryItem = null;
			curEquipmentItem = null;
			curEquipmentIndex = -1;
		}



		protected void Refresh()
		{
			ItemScroll.UpdateElements(curInventoryCategory.Inventory);
			curInventoryCategory.Slots.Refresh(curInventoryCategory.Equipped);
			if (curEquipmentCategory != null)
			{
				curEquipmentCategory.Slots.Refresh(curEquipmentCategory.Equipped);
			}
			// With no equipped item, the inspector gets a placeholder of the equipment category's
			// type, which requires curEquipmentCategory to be set.
			Inspector.SetEquipmentSelection(NullableItemData(curEquipmentItem));
			Inspector.SetInventorySelection(curInventoryItem);
		}

		protected void CategoryIndexChanged(int index)
		{
			curInventoryCategory = Categories[index];

			ItemScroll.UpdateElements(curInventoryCategory.Inventory);
			OnCategoryChanged(curInventoryCategory);
		}


		protected virtual void InventorySelected(ItemData item)
		{
			Inspector.SetInventorySelection(item);
			curInventoryItem = item;
			SetCompatibility(item.Type, true, item);
			OnInventorySelected(item);
		}

		private void InventoryDeselected(ItemData item)
		{
			if (curInventoryItem != null)
			{
				SetCompatibility(curInventoryItem.Type, false);
			}
			curInventoryItem = null;
			Inspector.SetInventorySelection(curInventoryItem);
			OnInventoryDeselected();
		}

		private void InventoryDragStarted(ItemData item)
		{
			InventorySelected(item);

			// InventorySelected has already applied this highlight.
			SetCompatibility(item.Type, true, item);
			OnInventoryDragStarted(item);
		}

		protected virtual void InventoryDragEnded()
		{
			if (curInventoryItem != null)
			{
				SetCompatibility(curInventoryItem.Type, false);
			}

			// Dropping onto the combine area takes priority over dropping onto a slot.
			if (isCombining)
			{
				Combine();
				isCombining = false;
				return;
			}

			// Equipping by drop only happens when the drag visual touches a slot of the category
			// that is shown; any other drop just clears the highlights and leaves the selection in
			// place.
			if (ItemScroll.DragItem.TouchingSlot && curEquipmentCategory != null && curEquipmentCategory.Type == curInventoryCategory.Type)
			{
				if (curEquipmentIndex == -1)
				{
					EquipmentDeselected();
					
					return;
				}
				Equip();
				InventoryDeselected(null);

				OnInventoryDragEnded();
			}
		}

		protected virtual void EquipmentSelected(int index, Category category, int categoryIndex = -1)
		{
			// When the selection moves to a slot of a different category, the previous category's
			// slot highlight is cleared.
			if (curEquipmentCategory != null && curEquipmentCategory.Type != EquipmentType.NotAnEquip
			   && curEquipmentCategory.Type != category.Type)
			{
				curEquipmentCategory.Slots.ResetSelection();
			}

			curEquipmentCategory = category;
			curEquipmentIndex = index;
			curEquipmentItem = category.Equipped[index];
			Inspector.SetEquipmentSelection(NullableItemData(curEquipmentItem, EquipmentType.NotAnEquip));

			OnEquipmentSelected(curEquipmentItem);

			// The switch menu jumps to the slot's category when it differs from the shown one;
			// Start always passes a valid categoryIndex.
			if (((curInventoryCategory == null || curInventoryCategory.Type != category.Type) && categoryIndex != -1)
			   || (curInventoryCategory.Type != category.Type))
			{
				CategorySwitchMenu.SelectedIndex = categoryIndex;
			}
		}

		protected void EquipmentDeselected()
		{
			Inspector.SetEquipmentSelection(null);
			curEquipmentIndex = -1;
			sourceSlot = -1;

			OnEquipmentDeselected();
		}

		/// <summary>
		/// -1 means no slot is chosen.
		/// </summary>
		protected int curEquipmentIndex = -1;
		/// <summary>
		/// Slot a drag started from, or -1; Equip reads it to decide between a swap and a return to
		/// the inventory.
		/// </summary>
		int sourceSlot = -1;
		protected virtual void EquipmentDragStarted(int index, Category category, int categoryIndex = -1)
		{
			if (((curInventoryCategory == null || curInventoryCategory.Type != category.Type) && categoryIndex != -1)
				|| (curInventoryCategory.Type != category.Type))
			{
				CategorySwitchMenu.SelectedIndex = categoryIndex;
			}

			// The dragged item becomes the inventory selection and its slot is emptied at once, so
			// the item sits in neither list until the drag ends.
			ItemData curItem = category.Equipped[index];
			InventorySelected(curItem);

			curInventoryCategory = category;
			curEquipmentCategory = category;
			curEquipmentIndex = index;
			sourceSlot = index;

			category.Equipped[index] = null;
			curEquipmentItem = null;
			Refresh();
			

			OnUnequip(curItem);
			OnEquipmentDragStarted(curItem);
		}

		private void EquipmentDragEnded()
		{
			if (curEquipmentItem != null)
			{
				SetCompatibility(curEquipmentItem.Type, false);
			}

			// A drop outside any slot puts the item into the inventory list and reselects it
			// there.
			if (!curEquipmentCategory.Slots.DragItem.TouchingSlot)
			{
				curInventoryCategory.Inventory.Add(curInventoryItem);
				sourceSlot = -1;
				Refresh();
				InventorySelected(curInventoryItem);
				
				return;
			}

			// A drop on a slot with no index chosen clears both selections without putting the
			// item into any list.
			if (curEquipmentIndex == -1)
			{
				EquipmentDeselected();
				InventoryDeselected(null);
				
				return;
			}
			Equip();
			InventoryDeselected(null);

			OnEquipmentDragEnded();
		}

		private void ForceSetCategory(EquipmentType type)
		{
			int len = Categories.Length;
			for (int i = 0; i < len; i++)
			{
				Category cat = Categories[i];
				// The loop does not stop at a match, so the last category of the type wins.
				if (cat.Type == type)
				{
					curInventoryCategory = cat;
					CategorySwitchMenu.SelectedIndex = i;
				}
			}
		}



		protected virtual void SetCompatibility(EquipmentType type, bool state, ItemData data = null)
		{
			int len = Categories.Length;
			for (int i = 0; i < len; i++)
			{
				Category cat = Categories[i];
				// For the matching type, the comparison view follows state, and the slots are
				// marked compatible only when state is true. Every other category has comparison
				// off and compatibility set to !state. Example: selecting a cannon fades the sail
				// and hull slots; clearing it makes them compatible again.
				if (cat.Type == type)
				{
					cat.Slots.SetComparison(state, data);

					if (state)
						cat.Slots.SetCompatible(true, data);
				}
				else
				{
					cat.Slots.SetComparison(false, data);
					cat.Slots.SetCompatible(!state, data);
				}
			}
		}

		protected virtual ItemData NullableItemData(ItemData _item, EquipmentType type = EquipmentType.NotAnEquip)
		{
			if (_item != null)
			{
				return _item;
			}
			// The NotAnEquip default means the current equipment category's type is used for the
			// placeholder.
			return new ItemData()
			{
				Type = type == EquipmentType.NotAnEquip ? curEquipmentCategory.Type : type
			};
		}



		protected virtual void OnCategoryChanged(Category category) { }

		/*Internal Callbacks*/
		protected virtual void OnEquipmentSelected(ItemData item) { }

		protected virtual void OnEquipmentDeselected() { }

		protected virtual void OnEquipmentDragStarted(ItemData item) { }

		protected virtual void OnEquipmentDragEnded() { }

		protected virtual void OnInventorySelected(ItemData item) { }

		protected virtual void OnInventoryDeselected() { }

		protected virtual void OnInventoryDragStarted(ItemData item) { }

		protected virtual void OnInventoryDragEnded() { }

		/*User Callbacks*/
		protected virtual void OnEquip(ItemData previous, ItemData current) { }

		protected virtual void OnUnequip(ItemData item) { }

		protected virtual void OnCombine(ItemData source, ItemData target) { }

		protected virtual void OnCombineOpened() { }

		[Serializable]
		public class Category
		{
			public EquipmentType Type;
			public ItemCategory Slots;

			/// <summary>
			/// Hidden from the inspector because UpdateInventory fills them at runtime.
			/// </summary>
			[HideInInspector]
			public List<ItemData> Inventory;
			[HideInInspector]
			public ItemData[] Equipped;
		}
	}
}
