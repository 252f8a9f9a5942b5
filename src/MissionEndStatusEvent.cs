/*
 * Forwards the three mission outcome events from MissionEvents to UnityEvents assigned in the
 * inspector, and is subscribed only while enabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class MissionEndStatusEvent : MonoBehaviour
{
    public UnityEvent OnVictory;
    public UnityEvent OnDefeat;
    public UnityEvent OnAbort;

    private void OnEnable()
    {
        MissionEvents.OnMissionComplete += Victory;
        MissionEvents.OnMissionFail += Fail;
        MissionEvents.OnAbort += Abort;
    }

    private void Abort()
    {
        if (OnAbort != null)
        {
            OnAbort.Invoke();
        }
    }

    private void Fail()
    {
        if (OnDefeat != null)
        {
            OnDefeat.Invoke();
        }
    }

    private void Victory()
    {
        if (OnVictory != null)
        {
            OnVictory.Invoke();
        }
    }

    /// <summary>
    /// MissionEvents is accessed statically, so a component that stayed subscribed after being
    /// disabled or destroyed would still be invoked; each handler added in OnEnable is removed
    /// here.
    /// </summary>
    private void OnDisable()
    {
        MissionEvents.OnMissionComplete -= Victory;
        MissionEvents.OnMissionFail -= Fail;
        MissionEvents.OnAbort -= Abort;
    }
}
