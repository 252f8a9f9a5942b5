/*
 * Each drag adds the viewport-space pointer delta, scaled by unscaled frame time and Multiplier,
 * to force. Update decays force by Drag every frame and raises OnDragChanged with the new value
 * whenever it differs from the last one. ResetForce stops the motion at once.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class TouchPanelUniform : MonoBehaviour, IDragHandler
{
	public float Drag = .98f;
	Vector2 force;
	public Vector2 Force{ get {return force;} }
	Vector2 prevDrag = Vector2.zero;
	
    public float Multiplier = 1f;

    public OnDragChangedEvent OnDragChanged;
	public Camera cam;
	float _multiplier;

	void Awake()
	{
		if (cam == null)
			cam = Camera.main;
	}

	public virtual void OnDrag(PointerEventData eventData)
	{
		Vector2 delta = cam.ScreenToViewportPoint (eventData.delta);
		_multiplier = Time.unscaledDeltaTime * Multiplier;
		force.x += delta.x * _multiplier;
		force.y +=delta.y * _multiplier;
        
    }

	public virtual void ResetForce()
	{
		force.x = 0f;
		force.y = 0f;

	}
	
 

    protected virtual void Update()
    {
        force.x = force.x * Drag;
		force.y = force.y * Drag;

		if(force.x != prevDrag.x || force.y != prevDrag.y)
		{
			prevDrag = force;
            if(OnDragChanged != null)
                OnDragChanged.Invoke(force);
		}
    }

	/// <summary>
	/// A concrete Serializable subclass lets the Vector2 event be wired in the Inspector.
	/// </summary>
	[System.Serializable]
	public class OnDragChangedEvent : UnityEvent<Vector2>
	{}
}
