using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Turns the trigger messages of this object's collider into UnityEvents; the object events carry
/// the root of what entered or left (the ship, for the firing cones).
/// </summary>
public class TriggerEvents : MonoBehaviour
{
    [Serializable]
    public class TriggeredObjectEvent : UnityEvent<Transform>
    {
    }

    public UnityEvent OnTriggerEnterEvent = new UnityEvent();
    public UnityEvent OnTriggerExitEvent = new UnityEvent();
    public TriggeredObjectEvent OnObjectEnteredTriggerEvent = new TriggeredObjectEvent();
    public TriggeredObjectEvent OnObjectExitedTriggerEvent = new TriggeredObjectEvent();

    private void OnTriggerEnter(Collider other)
    {
        OnTriggerEnterEvent.Invoke();
        OnObjectEnteredTriggerEvent.Invoke(other.transform.root);
    }

    private void OnTriggerExit(Collider other)
    {
        OnTriggerExitEvent.Invoke();
        OnObjectExitedTriggerEvent.Invoke(other.transform.root);
    }
}
