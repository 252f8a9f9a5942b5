/*
 * Scroll rect that ignores its own pointer drags: the drag overrides do nothing, and it scrolls
 * only when other code forwards events through BeginDrag, Drag and EndDrag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ExternalInputScrollRect : ScrollRect
{
	public GameObject Hoi;

	public override void OnBeginDrag(PointerEventData eventData)
	{
	}

	public override void OnDrag(PointerEventData eventData)
	{
	}

	public override void OnEndDrag(PointerEventData eventData)
	{
	}

	public void BeginDrag(PointerEventData eventData)
	{
		base.OnBeginDrag(eventData);
	}

	public void EndDrag(PointerEventData eventData)
	{
		base.OnEndDrag(eventData);
	}

	public void Drag(PointerEventData eventData)
	{
		base.OnDrag(eventData);
	}
}
