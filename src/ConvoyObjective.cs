/*
 * Watches the trigger found among this object's children and raises
 * TargetsReachedDestinationChanged when a transform enters it. completedTargets makes sure that
 * each transform is reported only once, however often it re-enters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConvoyObjective : MissionDestructibles
{
    private TriggerObject waypoint;

    public Action<Transform> TargetsReachedDestinationChanged;

    private List<Transform> completedTargets = new List<Transform>();

    protected override void OnEnable()
    {
        base.OnEnable();

        waypoint = GetComponentInChildren<TriggerObject>();
        if (waypoint != null)
        {
            waypoint.OnTransformEnterEvent += TriggerEnterEvent;
        }
    }

    private void TriggerEnterEvent(Transform item)
    {
        if (completedTargets.Contains(item))
        {
            return;
        }

        completedTargets.Add(item);
        TargetsReachedDestinationChanged?.Invoke(item);
    }
}
