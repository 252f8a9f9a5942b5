/*
 * Holds the condition data for the mission's main objective and turns it into live conditions. The
 * constructor keeps the list it is given, not a copy. Begin builds one ObjectiveCondition per data
 * entry in the same order, choosing the class by ConditionType, and then marks the objective
 * active.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
/// <summary>
/// The main objective when starting the mission
/// </summary>
public class GlobalMissionObjective : MissionObjective
{
    public GlobalMissionObjective(List<ObjectiveConditionData> _globalConditions)
    {
        ObjectiveConditionData = _globalConditions;
    }

    public void Begin()
    {
        // The array is rebuilt on each call, so calling Begin again replaces any earlier condition
        // state.
        objectiveConditions = new ObjectiveCondition[ObjectiveConditionData.Count];
        for (int i = 0; i < ObjectiveConditionData.Count; i ++)
        {
            // A ConditionType without a case here leaves its slot in objectiveConditions null.
            switch (ObjectiveConditionData[i].ConditionType)
            {
                case ConditionType.DestroyTargets:

                    // Only DestroyTargets passes the separate and grouped target settings;
                    // ProtectTargets gets just the destructibles and the required count.
                    objectiveConditions[i] = new DestroyTargetsCondition(ObjectiveConditionData[i].Destructibles, 
                        ObjectiveConditionData[i].RequiredTargets, 
                        ObjectiveConditionData[i].UseSeperateRequiredTargets, 
                        ObjectiveConditionData[i].GroupRequiredTargets);
                   break;
                case ConditionType.ReachDestination:

                    objectiveConditions[i] = new ReachDestinationCondition(ObjectiveConditionData[i].Destination);
                    break;

                case ConditionType.ProtectTargets:

                    objectiveConditions[i] = new ProtectTargetsCondition(ObjectiveConditionData[i].Destructibles, ObjectiveConditionData[i].RequiredTargets);
                    break;

                case ConditionType.TimeLimit:

                    objectiveConditions[i] = new TimeLimitCondition(ObjectiveConditionData[i].TimeLimit, ObjectiveConditionData[i].SuccessOnZero);
                    break;
            }
        }

        active = true;
    }
}
