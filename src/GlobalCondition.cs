/*
 * Forwards another condition's global success and fail events to this condition's own
 * ConditionSuccess and ConditionFail between Begin and Stop.
 */
using UnityEngine;

public class GlobalCondition : ObjectiveCondition
{
    private readonly ObjectiveCondition globalCondition;

    public GlobalCondition(ObjectiveCondition _globalCondition)
    {
        globalCondition = _globalCondition;
    }

    public override void Begin()
    {
        // The += captures whatever ConditionSuccess and ConditionFail hold right now, so they must
        // be set before Begin; a later reassignment is not forwarded.
        globalCondition.GlobalConditionSuccess += ConditionSuccess;
        globalCondition.GlobalConditionFail += ConditionFail;

        base.Begin();
    }

    public override void Stop()
    {
        globalCondition.GlobalConditionSuccess -= ConditionSuccess;
        globalCondition.GlobalConditionFail -= ConditionFail;

        base.Stop();
    }
}
