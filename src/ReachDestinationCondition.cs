/*
 * Begin activates a destination and attaches a trigger of radius 125 on the PlayerTriggers layer.
 * The first entry into that trigger raises global then local success and unregisters the
 * destination from EventManager. Stop detaches the handler, unregisters the destination and
 * deactivates its object.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReachDestinationCondition : ObjectiveCondition
{
    public Transform targetDestination;
    private TriggerObject triggerObject;
    private float triggerRadius = 125;

    public ReachDestinationCondition(Transform _targetDestination)
    {
        targetDestination = _targetDestination;
    }

    public override void Begin()
    {
        targetDestination.gameObject.SetActive(true);
        // A new TriggerObject is added on each Begin, and the handler is attached to the one just
        // added.
        triggerObject = targetDestination.gameObject.AddComponent<TriggerObject>();
        triggerObject.SetLayer(LayerMask.NameToLayer("PlayerTriggers"));
        triggerObject.SetRadius(triggerRadius);
        triggerObject.OnTriggerEnterEvent += DestinationReached;

        EventManager.RegisterDestination(targetDestination);

        base.Begin();
    }

    public override void Stop()
    {
        triggerObject.OnTriggerEnterEvent -= DestinationReached;
        EventManager.UnregisterDestination(targetDestination);

        triggerObject.gameObject.SetActive(false);
        base.Stop();
    }

    private void DestinationReached()
    {
        // Detaching first means later entries cannot raise success again.
        triggerObject.OnTriggerEnterEvent -= DestinationReached;
        if (GlobalConditionSuccess != null)
        {
            GlobalConditionSuccess();
        }

        if (ConditionSuccess != null)
        {
            ConditionSuccess();
        }

        EventManager.UnregisterDestination(targetDestination);
    }

    public override List<string> GetPrefixes()
    {
        // The label is always the localised checkpoint text, and the suffix is empty.
        return new List<string> { I2.Loc.ScriptLocalization.Get("Story Objectives/Reach Checkpoint") };
    }

    public override List<string> GetSuffix()
    {
        return new List<string> { string.Empty };
    }
}
