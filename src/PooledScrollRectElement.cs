using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using WelbeVel.UI;

/// <summary>
/// PooledScrollElements exist in a scroll list that is infinite and recycled so only necessary elements are created (only the visible leads to conserve memory)
/// </summary>
public abstract class PooledScrollRectElement<T> : UIButton
{
    /// <summary>
    /// The user can select an item from the scroll list
    /// </summary>
    /// <param name="onSelect">The On select.</param>
    /// <param name="onDeselect">The On deselect.</param>
	public abstract void SetCallback(Action<PooledScrollRectElement<T>> onSelect, Action<PooledScrollRectElement<T>> onDeselect);

    /// <summary>
    /// Set placement and data for the first time on item instantiation
    /// </summary>
    /// <param name="placement">Placement.</param>
    /// <param name="allData">All data.</param>
    public abstract void Setup(int placement, List<T> allData);

    /// <summary>
    /// A recyclable element is either at the top or the bottom of the list
    /// Use this when transitioning from top to bottom to know where we currently are
    /// </summary>
    public abstract int GetIndex();

    /// <summary>
    /// Deselect this instance.
    /// </summary>
    public abstract void Deselect();
    /// <summary>
    /// The data this element shows now. Elements are reused for other placements, so an element
    /// does not keep one item for its lifetime.
    /// </summary>
    public abstract T CurPart { get; set; }
}
