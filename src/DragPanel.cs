/*
 * Turns horizontal pointer drags into a force value that keeps gliding and decays after release,
 * and reports each change through OnForceChanged.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;


public class DragPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{   
    [System.Serializable]
    public class OnDragEvent : UnityEvent<float> { }
    public float Drag = 0.98f;
    public float Multiplier = 1;
    private float force = 0;
    private int prevSign = 1;

    public UnityEvent OnTouch, OnRelease;
    public OnDragEvent OnForceChanged;

    public virtual void OnDrag(PointerEventData eventData)
    {
        float deltaX = eventData.delta.x * Time.unscaledDeltaTime * Multiplier;
        // A delta smaller in size than the last reported force restarts the build-up, so slowing a
        // swipe drops the force gathered so far.
        if(Mathf.Abs(prevDrag) > Mathf.Abs(deltaX))
        {
            force = 0;
        }
        force += deltaX;
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        if(OnTouch != null) OnTouch.Invoke();
        force = 0;
        isDragging = true;
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
        if(OnRelease != null) OnRelease.Invoke();
        isDragging = false;
    }

    private float prevDrag;
    private bool isDragging = false;

    protected virtual void Update()
    {
        if(!isDragging)
        {
            // Decay happens once per frame: with Drag 0.98, a force of 10 becomes 9.8, then 9.604.
            // Approximately snaps values near zero to exactly 0, after which no more changes are
            // reported.
            force *= Drag;
            if(Mathf.Approximately(force, 0))
            {
                force = 0;
            }
        }
        if(force != prevDrag)
        {
            if(OnForceChanged != null)
                OnForceChanged.Invoke(force);
            prevDrag = force;
        }
    }
}
