/*
 * A scroll list of items that decides, for each gesture, whether a drag scrolls the list or pulls
 * an item out of it. Elements forward their drag events here. The events go to the custom scroll
 * rect until enough upward movement builds up. After that a separate drag visual takes over and
 * listeners are told which item started dragging.
 */
using System;
using UnityEngine;
using WelbeVel.Equipment;

public class PartScroll : PooledScrollRect<ItemData, MenuPart<ItemData>>
{
	public PartScrollItem Prefab;
	public DragPart DragItem;

	private ExternalInputScrollRect _customScrollRect;
	protected override UnityEngine.UI.ScrollRect _scrollRect
	{
		get
		{
			return base._scrollRect;
		}
		set
		{
			base._scrollRect = value;
			// The cast requires the assigned scroll rect to be an ExternalInputScrollRect; any
			// other type makes the cast throw.
			_customScrollRect = (ExternalInputScrollRect)value;
		}
	}

	private DragState dragState;

	private RectTransform _dragRect;

	private ItemData curItem;

	public Action<ItemData> OnDragStarted;
	public Action OnDragEnded;

	private float scrollDrag = 0, itemDrag = 0;

	protected Vector2 offset = default(Vector2);

	public override void Initialize()
	{
		if (initialized)
			return;
		
		base.Initialize();

		Template = Prefab;
		DragItem.gameObject.SetActive(false);
	}

	protected override void OnSelected(MenuPart<ItemData> obj)
	{
		base.OnSelected(obj);
	}

	protected override void OnRefresh()
	{
		
	}

	protected override void SortElements()
	{
		// Items are sorted in ascending order of GetValue.
		_scrollListData.Sort((ItemData x, ItemData y) => x.GetValue().CompareTo(y.GetValue()));
	}

	protected override void OnNewElement(MenuPart<ItemData> element)
	{
		element.SetDragCallbacks(BeginDrag, EndDrag, Drag);
	}

	public void BeginDrag(MenuPart<ItemData> element, UnityEngine.EventSystems.PointerEventData eventData)
	{
		scrollDrag = 0f;
		itemDrag = 0f;

		curItem = element.CurPart;
		dragState = DragState.ScrollRect;
		_customScrollRect.BeginDrag(eventData);
	}

	public void EndDrag(UnityEngine.EventSystems.PointerEventData eventData)
	{
		// The scroll rect only gets an end event if it still owns the drag; the drag visual always
		// gets one.
		if (dragState == DragState.ScrollRect)
			_customScrollRect.EndDrag(eventData);
		if (OnDragEnded != null)
			OnDragEnded();
		DragItem.EndDrag(eventData);
	}

	public enum DragState
	{
		None,
		ScrollRect,
		Item
	}

	public void Drag(UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (dragState == DragState.ScrollRect)
		{
			// Only events that move more than 3 units upward add to the total. Example: four
			// events of 10 give totals of 10, 20, 30 and 40, so the fourth event crosses 35 and
			// switches to item dragging, and that event is not passed to the scroll rect.
			if (eventData.delta.y > 3)
			{
				itemDrag += Mathf.Abs(eventData.delta.y);
			}

			if (itemDrag > 35)
			{
				DragItem.UpdateItem(curItem);
				DragItem.BeginDrag(eventData);

				if (OnDragStarted != null)
					OnDragStarted(curItem);

				// Once the state is Item it stays there until the next BeginDrag resets it.
				dragState = DragState.Item;
			}
			else
			{
				_customScrollRect.Drag(eventData);
			}
		}
		else
		{
			DragItem.Drag(eventData);
		}
	}
}

[Serializable]
public class PartCallback : UnityEngine.Events.UnityEvent<ItemData>
{

}
