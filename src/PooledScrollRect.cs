using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A scroll list of TData shown by pooled TElement copies of Template under the scroll content:
/// elements are made only when the list grows and are reused on every update. One element is
/// selected at a time, reported through OnPartSelected / OnPartDeselected.
/// </summary>
public abstract class PooledScrollRect<TData, TElement> : MonoBehaviour where TElement : PooledScrollRectElement<TData>
{
    public Action<TData> OnPartSelected;
    public Action<TData> OnPartDeselected;

    protected TElement Template;
    protected List<TData> _scrollListData = new List<TData>();
    protected readonly List<TElement> _elements = new List<TElement>();
    protected bool initialized;
    protected int _selectedIndex = -1;

    protected virtual ScrollRect _scrollRect { get; set; }

    /// <summary>
    /// Subclasses set Template here, after calling base.
    /// </summary>
    public virtual void Initialize()
    {
        if (initialized)
        {
            return;
        }
        initialized = true;
        _scrollRect = GetComponent<ScrollRect>();
    }

    protected virtual void Start()
    {
        Initialize();
    }

    /// <summary>
    /// Shows a copy of data (sorted by SortElements); the list passed in is left as it is.
    /// </summary>
    public virtual void UpdateElements(List<TData> data)
    {
        Initialize();
        _scrollListData = data != null ? new List<TData>(data) : new List<TData>();
        SortElements();

        Transform content = _scrollRect != null && _scrollRect.content != null ? _scrollRect.content : transform;
        while (_elements.Count < _scrollListData.Count && Template != null)
        {
            TElement element = Instantiate(Template, content);
            element.SetCallback(Selected, Deselected);
            OnNewElement(element);
            _elements.Add(element);
        }

        for (int i = 0; i < _elements.Count; i++)
        {
            bool used = i < _scrollListData.Count;
            _elements[i].gameObject.SetActive(used);
            if (used)
            {
                _elements[i].Setup(i, _scrollListData);
                // An element keeps selecting the index it once had; only the current one stays.
                if (_elements[i].Selected && i != _selectedIndex) _elements[i].Deselect();
            }
        }
        OnRefresh();
    }

    public void ResetSelection()
    {
        _selectedIndex = -1;
        foreach (TElement element in _elements)
        {
            element.Deselect();
        }
    }

    /// <summary>
    /// The other elements are deselected before OnPartSelected runs.
    /// </summary>
    protected virtual void OnSelected(TElement element)
    {
        _selectedIndex = element.GetIndex();
        foreach (TElement other in _elements)
        {
            if (other != element) other.Deselect();
        }
        if (OnPartSelected != null)
        {
            OnPartSelected(element.CurPart);
        }
    }

    protected virtual void OnDeselected(TElement element)
    {
        if (element.GetIndex() == _selectedIndex) _selectedIndex = -1;
        element.Deselect();
        if (OnPartDeselected != null)
        {
            OnPartDeselected(element.CurPart);
        }
    }

    protected virtual void OnNewElement(TElement element) { }

    protected virtual void OnRefresh() { }

    protected virtual void SortElements() { }

    private void Selected(PooledScrollRectElement<TData> element)
    {
        OnSelected((TElement)element);
    }

    private void Deselected(PooledScrollRectElement<TData> element)
    {
        OnDeselected((TElement)element);
    }
}
