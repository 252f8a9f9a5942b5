/*
 * A button for one equipment slot that shows an item's icon, level and rarity glow, or an empty
 * state. It fades an incompatibility overlay with DOTween. A coroutine turns a press into a drag
 * once enough movement and time have passed, then raises the drag callbacks every frame. The press
 * is registered with the escape handler so that escape releases it. As a 2D trigger, the slot
 * tracks whether a dragged object's position lies within a square around the slot and reports each
 * state change.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using UnityEngine.EventSystems;
using WelbeVel.UI;

namespace WelbeVel.Equipment
{
	public class ItemSlot : UIButton
	{
		[HeaderAttribute("ItemSlot")]
		public GameObject Selection;

		public Image Incompatible;

		public Image Icon;

		[Space(10)]
		[HideInInspector]
		public Sprite defaultSprite;

		public Image Glow;
		public GameObject EmptyIcon;

		[HideInInspector]
		public ItemData CurItem;

		public GameObject LevelContainer;
		public Text Level;

		/// <summary>
		/// Trigger enter sets ObjectEntered, and the stay check moves between ObjectEntered and
		/// ObjectInside as the target crosses the square bounds.
		/// </summary>
		public enum DroppableContainerState : int
		{
			None = 0,
			ObjectEntered = 1,
			ObjectInside = 2
		}

		public Action OnSelectionChanged;
		public Action<PointerEventData> OnDragStarted;
		public Action OnDragEnded;
		public Action<PointerEventData> OnDragging;
		public Action<DroppableContainerState> OnDroppableStateChanged;

		//Trigger
		private Vector3 _pstn;
		private Vector3 Position
		{
			get
			{
				// Vector3.zero marks the value as not cached, so a slot placed exactly at the
				// origin reads the transform on every call; once cached, later movement of the
				// slot is not reflected.
				if (_pstn == Vector3.zero)
				{
					_pstn = transform.position;
				}
				return _pstn;
			}
		}

		DroppableContainerState state;
		Tween tween;

		//Dragging
		bool pointerDown;
		float startTime;

		/// <summary>
		/// While false, all trigger callbacks return early, so the slot reports no drop states.
		/// </summary>
		protected bool isCompatible = true;
		bool dragging;
		float dragValue = 0f;

		#region Monobehaviour Callbacks

		protected override void Awake()
		{
			base.Awake();

			if (Selection != null)
				Selection.SetActive(false);
			// A sprite already assigned is kept; Reset later restores whichever one is stored.
			if (defaultSprite == null)
				defaultSprite = Icon.sprite;
		}

		protected virtual void OnEnable()
		{

		}

		protected virtual void OnDisable()
		{

		}

		#endregion

		#region

		public virtual void UpdateItem(ItemData item)
		{
			// An item without an icon is treated like no item and resets the slot.
			if (item != null && item.Icon != null)
			{
				Icon.sprite = item.Icon;
				CurItem = item;

				if (LevelContainer != null)
				{
					// The level badge is shown only for levels above 0.
					if (item.Level > 0)
					{
						LevelContainer.SetActive(true);
						Level.text = "" + item.Level;
						
					}
					else
					{
						LevelContainer.SetActive(false);
					}
				}

				if (Glow != null)
				{
					// A rarity not listed keeps the previous glow colour, but the glow is still
					// shown.
					switch (item.Rarity)
					{
						case EquipmentRarity.Common:
							Glow.color = EquipmentManager.CommonColor;
							break;

						case EquipmentRarity.Rare:
							Glow.color = EquipmentManager.RareColor;
							break;

						case EquipmentRarity.Epic:
							Glow.color = EquipmentManager.EpicColor;
							break;

						case EquipmentRarity.Legendary:
							Glow.color = EquipmentManager.LegendaryColor;
							break;
					}

					Glow.gameObject.SetActive(true);
				}
				if (EmptyIcon != null)
					EmptyIcon.SetActive(false);
			}
			else
			{
				Reset();
			}
		}

		public void SetCompatible(bool state, ItemData item)
		{
			// The running fade is killed first so two fades never compete on the overlay.
			if (tween != null)
				tween.Kill();

			isCompatible = state;
			if (!state)
			{
				// The overlay fades to 0.35 alpha when incompatible and to 0 when compatible, over
				// 0.3 seconds in both cases.
				tween = Incompatible.DOFade(0.35f, 0.3f);
			}
			else
			{
				tween = Incompatible.DOFade(0f, 0.3f);
			}
		}

		public virtual void SetComparison(bool state, ItemData item)
		{

		}

		#endregion

		#region Selection

		private void OnClick()
		{
			if (Selection != null)
				Selection.SetActive(Selected);

			if (OnSelectionChanged != null)
				OnSelectionChanged();
		}

		#endregion

		#region Drag & Drop

		public override void OnPointerClick(PointerEventData eventData)
		{
			base.OnPointerClick(eventData);
			// Clearing pointerDown ends the drag coroutine's loop on its next pass.
			dragValue = 0f;
			pointerDown = false;

			OnClick();
		}

		public override void OnPointerDown(PointerEventData eventData = null)
		{
			base.OnPointerDown(eventData);

			// Empty slots cannot start a drag.
			if (CurItem == null || CurItem.Icon == null)
				return;

			dragValue = 0f;
			pointerDown = true;
			startTime = Time.time;

			StartCoroutine(SetDraggedPosition(eventData));

			//Register Escape UI
			var TempEscapeHandler = Singleton<EscapeHandler>.Instance;
			// The press is registered so that escape releases it like a pointer up; OnPointerUp
			// and ForceQuitDragging unregister the same id.
			TempEscapeHandler.Register(14, () => {
				OnPointerUp();
			});
		}

		public override void OnPointerUp(PointerEventData eventData=null)
		{
			base.OnPointerUp(eventData);
			// OnDragEnded fires only if the drag threshold had been crossed; the coroutine clears
			// dragging after its loop exits.
			if (dragging && OnDragEnded != null)
			{
				OnDragEnded();
			}
			dragValue = 0;
			pointerDown = false;

			Singleton<EscapeHandler>.Instance.UnRegister(14);
		}

		public void ForceQuitDragging()
		{
			// Unlike OnPointerUp, this releases the press without raising OnDragEnded.
			base.OnPointerUp(null);
			pointerDown = false;
			
			Singleton<EscapeHandler>.Instance.UnRegister(14);
		}

		protected virtual IEnumerator SetDraggedPosition(PointerEventData eventData)
		{
			while (pointerDown == true)
			{
				if (dragging == false)
				{
					// Squared deltas are added up each frame, and dragging starts once the sum
					// exceeds 30 and more than 0.2 seconds have passed since the press. Example: a
					// delta of (3,4) adds 25, so the second frame reaches 50, but the start still
					// waits for the time condition.
					float tDrag = eventData.delta.sqrMagnitude;
					dragValue += tDrag;
					if (dragValue > 30f && Time.time - startTime > 0.2f)
					{
						dragging = true;

						if (OnDragStarted != null)
							OnDragStarted(eventData);
					}
				}

				if (dragging == true)
				{
					// Invoked without a null check, so OnDragging must be assigned before a drag
					// can start.
					OnDragging(eventData);
				}

				yield return new WaitForEndOfFrame();
			}

			dragging = false;
			dragValue = 0f;
			yield return null;
		}

		public void Select()
		{
			Selected = true;
			if (Selection != null)
				Selection.SetActive(true);
		}

		public void Deselect()
		{
			Selected = false;
			if (Selection != null)
				Selection.SetActive(false);
		}

		#endregion

		#region

		public override void Reset()
		{
			Icon.sprite = defaultSprite;
			if (Glow != null)
				Glow.gameObject.SetActive(false);
			if (EmptyIcon != null)
				EmptyIcon.SetActive(true);
			CurItem = null;

			if (LevelContainer != null)
				LevelContainer.gameObject.SetActive(false);
		}

		void SwitchState(DroppableContainerState _state)
		{
			state = _state;

			// Invoked without a null check, so a listener must be set before any trigger fires on
			// a compatible slot.
			OnDroppableStateChanged(state);
		}
		Transform target;
		public virtual void OnTriggerEnter2D(Collider2D col)
		{
			if (!isCompatible)
				return;

			// Only the most recent collider to enter is tracked.
			target = col.transform;

			SwitchState(DroppableContainerState.ObjectEntered);
		}

		public virtual void OnTriggerStay2D(Collider2D col)
		{
			if (!isCompatible)
				return;
			switch (state)
			{
				case DroppableContainerState.None:
					break;
				case DroppableContainerState.ObjectEntered:
					if (BoundsContains(target.position))
					{
						SwitchState(DroppableContainerState.ObjectInside);
					}
					break;
				case DroppableContainerState.ObjectInside:
					if (!BoundsContains(target.position))
					{
						SwitchState(DroppableContainerState.ObjectEntered);
					}
					break;
			}
		}

		public virtual void OnTriggerExit2D(Collider2D col)
		{
			if (!isCompatible)
				return;
			target = null;
			SwitchState(DroppableContainerState.None);
		}

		private bool BoundsContains(Vector3 point)
		{
			// The check is a strict square of half-width extent around the cached position.
			// Example: with the slot at (100,100), the point (120,90) is inside, but (125,100) is
			// outside because the comparison is strict.
			return point.x > Position.x - extent &&
					point.x < Position.x + extent &&
					point.y > Position.y - extent &&
					point.y < Position.y + extent;
		}

		float extent = 25f;

		public virtual void TogglePreview(bool state, bool active)
		{
		}

		#endregion
	}
}
