/*
 * Turns a vertical pointer drag into open or close events and passes clicks through to OnClick.
 * Each press starts a new drag at zero. The y movement adds up until it passes 50 pixels in either
 * direction, then one event fires and the rest of the drag is ignored until the next press.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class OpenMenuDrag : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IPointerClickHandler
{
    public UnityEvent OnOpen;
    public UnityEvent OnClose;
    public UnityEvent OnClick;
    float force;
    bool isDragging;

    public virtual void OnDrag(PointerEventData eventData)
    {
        if (!isDragging)
            return;
        float delta = eventData.delta.y;
        force += delta;
        // Downward movement fires OnOpen. For example, deltas of -20, -20 and -15 sum to -55,
        // which opens; a sum above 50 closes.
        if (force < -50)
        {
            if (OnOpen != null)
            {
                OnOpen.Invoke();
            }
            isDragging = false;
            force = 0f;
        }
        else if (force > 50)
        {
            if (OnClose != null)
            {
                OnClose.Invoke();
            }
            isDragging = false;
            force = 0f;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (OnClick != null)
        {
            OnClick.Invoke();
        }
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        force = 0f;
        isDragging = true;
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        isDragging = false;
    }
}
