/*
 * Relays special-ability click and use events from EventManager to UnityEvents that carry the
 * SpecialType. Each relay happens only when the reported amount is above zero, so a special with
 * none left triggers nothing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PowerUpsEvent : MonoBehaviour
{
    [System.Serializable]
    public class SpecialUnityEvent : UnityEvent<SpecialType> { }

    public SpecialUnityEvent OnUse;

    public SpecialUnityEvent OnClick;

    private void OnEnable()
    {
        EventManager.OnSpecialClick += OnSpecialClicked;
        EventManager.OnSpecialUsed += OnSpecialUsed;
    }

    private void OnDisable()
    {
        EventManager.OnSpecialClick -= OnSpecialClicked;
        EventManager.OnSpecialUsed -= OnSpecialUsed;
    }

    private void OnSpecialUsed(SpecialType item, int amount)
    {
        if (amount > 0)
        {
            if (OnUse != null)
            {
                OnUse.Invoke(item);
            }
        }
    }

    private void OnSpecialClicked(SpecialType item, int amount)
    {
        if (amount > 0)
        {
            if (OnClick != null)
            {
                OnClick.Invoke(item);
            }
        }
    }
}
