/*
 * A pooled scroll-list element that holds one data item and ties its selected look to a data
 * index, not to the recycled view. Setup assigns the item for a placement and then reconciles
 * selection with that placement. Select toggles state and notifies the owner through the select
 * and deselect callbacks. The drag callbacks are only stored here, for subclasses to raise.
 */
using System;

public class MenuPart<T> : PooledScrollRectElement<T>
{
	protected T curPart;

	protected bool isSelected = false;

	public override T CurPart
	{
		get { return curPart; }
		// The setter ignores its value, so the item can only be assigned through SetPart.
		set { }
	}

	public bool IsSelected
	{
		get { return isSelected; }
	}

	private Action<PooledScrollRectElement<T>> onSelected;
	private Action<PooledScrollRectElement<T>> onDeselected;

	protected Action<MenuPart<T>, UnityEngine.EventSystems.PointerEventData> onDragStarted;
	protected Action<UnityEngine.EventSystems.PointerEventData> onDragEnded;
	protected Action<UnityEngine.EventSystems.PointerEventData> onDragging;

	int index;

	/// <summary>
	/// Data index that was selected while this view showed it, or -1 when none; it lets selection
	/// follow the data when pooling moves the view to another placement.
	/// </summary>
	int selectedIndex = -1;

	#region Monobehaviour Callbacks

	protected override void Awake()
	{
		base.Awake();
	}

	protected virtual void OnDisable()
	{
		// Clearing it here means a view that was disabled does not reselect itself when it is set
		// up again.
		selectedIndex = -1;
	}

	#endregion

	#region Setters

	public override void Setup(int placement, System.Collections.Generic.List<T> allData)
	{
		if (placement >= allData.Count)
			return;

		SetPart(allData[placement], allData, placement);

		// The old index is captured before index is reassigned. Example: a view selected at 3 and
		// moved to 7 gets selectedIndex 3 and index 7, so it deselects; when it is moved back to 3
		// the indices match and it reselects locally, without firing the owner's callbacks.
		if (IsSelected)
			selectedIndex = index;
		
		index = placement;

		if (isSelected == false && selectedIndex == index)
			LocalSelect();
		else if (IsSelected && selectedIndex != index)
		{
			Deselect();
		}
	}

	public override int GetIndex()
	{
		return index;
	}

	public virtual void SetPart(T part)
	{
		curPart = part;
	}

	public virtual void SetPart(T part, System.Collections.Generic.List<T> allData, int placement)
	{
		SetPart(part);
	}

	public virtual void RefreshLabels()
	{

	}

	#endregion

	#region Callbacks

	public virtual void Select()
	{
		if (isSelected == false)
		{
			if (onSelected != null)
				onSelected(this);

			LocalSelect();

			selectedIndex = index;
		}
		else
		{
			// The deselect path only notifies the owner and clears the remembered index; the
			// visual state is left for the owner to change.
			if (onDeselected != null)
				onDeselected(this);
			selectedIndex = -1;
		}
	}

	public void LocalSelect()
	{
		isSelected = true;
		Selected = true;
	}

	protected void DoDeselect()
	{
		if (onDeselected != null)
			onDeselected(this);
		selectedIndex = -1;
	}

	public override void Deselect()
	{
		isSelected = false;
		Selected = false;
	}

	public override void SetCallback(Action<PooledScrollRectElement<T>> _onSelect, Action<PooledScrollRectElement<T>> _onDeselect)
	{
		onSelected = _onSelect;
		onDeselected = _onDeselect;
	}

	public void SetDragCallbacks(Action<MenuPart<T>, UnityEngine.EventSystems.PointerEventData> dragStart, Action<UnityEngine.EventSystems.PointerEventData> dragEnd,
		Action<UnityEngine.EventSystems.PointerEventData> drag)
	{
		onDragStarted = dragStart;
		onDragEnded = dragEnd;
		onDragging = drag;
	}

	#endregion
}
