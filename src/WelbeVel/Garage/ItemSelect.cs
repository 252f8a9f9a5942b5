/*
 * Generic carousel that shows one item of type T at a time, stepped by the Next and Previous
 * buttons. The list is built lazily by SpawnShopItems when Awake or ShowItem finds it null. The
 * base version only raises OnSpawnShopItems and returns null, so a subclass must supply the items.
 * Every index change goes through ShowItem, which stores the index, activates only the matching
 * item's GameObject and raises OnItemChanged. Each instance registers under its ID in a static
 * table read by GetInstance, and MenuOpen redisplays the current item and can restore the focus
 * point pose saved in Awake.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WelbeVel.UI;
using System.Linq;
namespace WelbeVel.Garage {
	public abstract class ItemSelect<T> : MonoBehaviour, WelbeVel.UI.IMenuOpen where T : MonoBehaviour {
		public String ID;
		public Action OnItemChanged;
		public Action OnSpawnShopItems;
		[Header("Item Select Buttons")]
		public Boolean clampItemSelect;
		public WelbeVel.UI.UIButton NextButton;
		public WelbeVel.UI.UIButton PreviousButton;
		public Transform ItemParent;
		[Header("Camera")]
		public Transform FocusPoint;
		protected Quaternion FocusPointRotation;
		protected Vector3 FocusPointPosition;
		/// <summary>
		/// -1 means no item is chosen yet: ShowItems then hides every item, while GetItem() still
		/// clamps it to item 0.
		/// </summary>
		protected Int32 _currentItemIndex = -1;
		public Boolean ResetFocusPoint = true;
		public virtual T CurrentItem {
			get {
				if (Items != null && Items.Count != 0) {
					return GetItem();
				}
				return null;
			}
		}
		public List<T> Items {
			get;
			protected set;
		}
		public virtual Int32 CurrentItemIndex {
			get {
				return _currentItemIndex;
			}
			set {
				_currentItemIndex = value;
				// The raw value is stored first, but ShowItem overwrites it with the clamped one:
				// with 3 items, setting 7 shows and keeps index 2.
				ShowItem(Mathf.Clamp(value, 0, Items.Count - 1));
			}
		}
		protected virtual void Awake() {
			// The first instance registered under an ID stays; a later instance with the same ID
			// is not added.
			if (_instances != null && !_instances.ContainsKey(ID)) {
				_instances.Add(ID, this);
			}
			if (Items == null) {
				Items = SpawnShopItems();
			}
			if (FocusPoint != null) {
				FocusPointRotation = FocusPoint.transform.rotation;
				FocusPointPosition = FocusPoint.transform.position;
			}
		}
		protected virtual void Start() {
		}
		protected virtual void OnDestroy() {
			if (_instances != null) {
				_instances.Remove(ID);
			}
		}
		protected virtual void OnEnable() {
			// Removing the listeners first keeps repeated enables from adding the same listener
			// twice.
			ResetListeners();
			if (NextButton != null) {
				NextButton.onClick.AddListener(ShowNextItem);
			}
			if (PreviousButton != null) {
				PreviousButton.onClick.AddListener(ShowPreviousItem);
			}
		}
		void ResetListeners() {
			if (NextButton != null) {
				NextButton.onClick.RemoveListener(ShowNextItem);
			}
			if (PreviousButton != null) {
				PreviousButton.onClick.RemoveListener(ShowPreviousItem);
			}
		}
		protected virtual void OnDisable() {
			ResetListeners();
			// Tells the current item's IGarageItem it is deselected; SelectItem does nothing while
			// the index is -1 or out of range.
			SelectItem(CurrentItemIndex, false, false);
		}
		protected virtual void Update() {
		}
		protected virtual List<T> SpawnShopItems() {
			if (OnSpawnShopItems != null) {
				OnSpawnShopItems.Invoke();
			}
			return null;
		}
		protected virtual Boolean ItemOwned(Int32 index) {
			return true;
		}
		protected virtual void ShowItem(Int32 index) {
			_currentItemIndex = index;
			if (Items == null) {
				Items = SpawnShopItems();
			}
			ShowItems();
			ItemChanged();
		}
		protected virtual void ShowItems() {
			for (Int32 i = 0; i < Items.Count; i++) {
				Items[i].gameObject.SetActive(_currentItemIndex == i);
			}
		}
		protected void SelectItem(Int32 index, Boolean currentItem, Boolean select) {
			if (Items == null || index < 0 || index >= Items.Count || Items[index] == null) {
				return;
			}
			IGarageItem garageItem = GetItem(index).GetComponent<IGarageItem>();
			if (garageItem != null) {
				if (currentItem) {
					garageItem.OnSelect(select, index);
				} else {
					garageItem.OnDeselect();
				}
			}
		}
		protected virtual T GetItem() {
			return Items[Mathf.Clamp(_currentItemIndex, 0, Items.Count - 1)];
		}
		public virtual T GetItem(Int32 index) {
			if (Items == null) {
				Debug.LogError("Items is null!");
				return null;
			}
			Int32 count = Items.Count;
			if (count == 0) {
				return null;
			}
			index = Mathf.Clamp(index, 0, count - 1);
			return Items[index];
		}
		public virtual void ShowNextItem() {
			if (clampItemSelect) {
				if (CurrentItemIndex + 1 < Items.Count) {
					ShowItem(CurrentItemIndex + 1);
				}
			} else {
				// Wraps around: with 3 items, index 2 goes to Repeat(3, 3) = 0.
				ShowItem((Int32)Mathf.Repeat(CurrentItemIndex + 1, Items.Count));
			}
		}
		public virtual void ShowPreviousItem() {
			if (clampItemSelect) {
				if (CurrentItemIndex - 1 >= 0) {
					ShowItem(CurrentItemIndex - 1);
				}
			} else {
				// From index 0 with 3 items, Repeat(-1, 3) = 2, the last item.
				ShowItem((Int32)Mathf.Repeat(CurrentItemIndex - 1, Items.Count));
			}
		}
		/// <summary>
		/// Because it is static in a generic class, there is one table for each T, shared by all
		/// instances of that T.
		/// </summary>
		static Dictionary<String, ItemSelect<T>> _instances = new Dictionary<String, ItemSelect<T>>();
		public static ItemSelect<T> GetInstance(string id) {
			if (_instances != null && _instances.ContainsKey(id)) {
				return _instances[id];
			}
			return null;
		}
		public virtual void MenuOpen() {
			ShowItem(CurrentItemIndex);
			if (ResetFocusPoint) {
				ResetFocus();
			}
		}
		public virtual void ResetFocus() {
			if (FocusPoint != null) {
				FocusPoint.transform.rotation = FocusPointRotation;
				FocusPoint.transform.position = FocusPointPosition;
			}
		}
		public virtual void ItemChanged() {
			if (OnItemChanged != null) {
				OnItemChanged.Invoke();
			}
		}
	}
}
