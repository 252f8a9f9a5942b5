/*
 * Accumulates pointer drag movement into a force vector that decays every frame, for camera
 * steering. OnDrag adds each pointer delta, sign-flipped per axis by InvertX/InvertY and scaled by
 * multiplier. Update removes a share of the force each frame set by drag. Pointer down and up only
 * toggle IsDragging and do not touch the force.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraTouchPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public bool InvertX, InvertY;
    public float drag = 50, multiplier = 10;

    protected Vector2 _dragForce = new Vector2 ();

    public bool IsDragging { get; protected set; }

    public Vector2 DragForce { get { return _dragForce; } }

    public virtual void OnDrag (PointerEventData eventData)
    {
        Vector2 drag = eventData.delta;

        drag.x = (InvertX) ? -drag.x : drag.x;
        drag.y = (InvertY) ? -drag.y : drag.y;

        // Deltas from several drag events in one frame stack up; a delta of (3, 0) with multiplier
        // 10 adds (30, 0).
        _dragForce += drag * multiplier;
    }

    public virtual void OnPointerDown (PointerEventData eventData)
    {
        IsDragging = true;
    }

    public virtual void OnPointerUp (PointerEventData eventData)
    {
        IsDragging = false;
    }

    protected virtual void Update()
    {
        // The amount removed is proportional to the current force: with drag 50 and a 0.01 s
        // smoothed frame, half the force is removed that frame.
        _dragForce -= DragForce * Time.smoothDeltaTime * drag;
    }
}
