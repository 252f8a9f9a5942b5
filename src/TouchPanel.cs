/*
 * Turns drags on a UI panel into a decaying velocity. Each drag adds the pointer movement, scaled
 * by unscaled frame time and Multiplier, to force. Update multiplies force by Drag every frame and
 * sends its x and y to EventManager whenever it changes. Pointer down, drag and up also raise the
 * panel's UnityEvents or battle map events.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class TouchPanel : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
	/// <summary>
	/// Per-frame decay factor. Example: with 0.98, force halves in about 34 frames.
	/// </summary>
	public float Drag = .98f;
	
	Vector2 force;
	Vector2 prevDrag = Vector2.zero;
    
    Vector2 origin;
    public float Multiplier = 1f;

    public UnityEvent OnTouch;
    public UnityEvent OnRelease;
	public bool UniformDrag;
	Camera cam;
	float prevZoom;

	void Awake()
	{
		cam = Camera.main;
	}
	
    public virtual void OnDrag(PointerEventData eventData)
    {
		if (UniformDrag) {
			// Converts the pixel delta to fractions of the screen, so equal swipes give equal
			// force at any resolution.
			Vector2 delta = cam.ScreenToViewportPoint (eventData.delta);
			force += delta * Time.unscaledDeltaTime * Multiplier;
		} else {
			force += eventData.delta * Time.unscaledDeltaTime * Multiplier;
		}

        EventManager.DragInputBattleMap(eventData.position, eventData.delta);
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
        origin = eventData.position;

        // TouchInputBattleMap is raised only when OnTouch is not null.
        if (OnTouch != null)
        {
            OnTouch.Invoke();
            EventManager.TouchInputBattleMap(eventData.position);
        }
        

    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {

        if (OnRelease != null)
        {
            OnRelease.Invoke();
        }

    }

    protected virtual void Update()
    {

        force = force * Drag;

		if(force != prevDrag)
		{
			EventManager.UpdateXAcceleration(force.x);
			EventManager.UpdateYAcceleration(force.y);
			prevDrag = force;
		}
    }



}
