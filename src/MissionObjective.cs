/*
 * Holds one mission step. When the step begins, its serialized condition data is turned into live
 * condition objects, which are then ticked each frame. The step is resolved by the first condition
 * that reports either result. Begin scales target counts by difficulty and can link to conditions
 * owned by the mission's global objective. Whichever condition fires first, every condition is
 * unhooked and stopped, and the step's ObjectiveSuccess or ObjectiveFail action is invoked;
 * Mission uses these to move on or to end the mission.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class MissionObjective
{
    public string ObjectiveDescription;
    [SerializeField]
    public List<ObjectiveConditionData> ObjectiveConditionData;
    public ObjectiveCondition[] objectiveConditions { get; protected set; }

    public Action ObjectiveSuccess;
    public Action ObjectiveFail;

    /// <summary>
    /// Counts completed conditions and skips null slots left by condition types that Begin does not
    /// build. It must be called after Begin has created the array.
    /// </summary>
    public int ObjectiveConditionCompleteCount()
    {
        int amount = 0;
        foreach (var c in objectiveConditions)
        {
            if (c != null && c.Complete)
                amount += 1; 
        }

        return amount;
    }

    protected bool active;

    public void Begin( ref GlobalMissionObjective globalObjective)
    {
        // The array lines up index for index with ObjectiveConditionData, which the stop loops in
        // the success and fail handlers rely on.
        objectiveConditions = new ObjectiveCondition[ObjectiveConditionData.Count];

        float targetMultiplier = 1f;

        // Each difficulty step above 0 adds a quarter to the target count. Example: difficulty 2
        // gives 1.5, so 4 required targets become 6; at difficulty 1, 3 targets give 3.75, which
        // is truncated to 3.
        if (WelbeVel.Singleton<LoadInScenes>.Instance != null && WelbeVel.Singleton<LoadInScenes>.Instance.Difficulty > 0)
        {
            targetMultiplier += 0.25f * WelbeVel.Singleton<LoadInScenes>.Instance.Difficulty;
        }

        for (int i=0; i< ObjectiveConditionData.Count; ++i)
        {
            bool startComplete = false;

            switch (ObjectiveConditionData[i].ConditionType)
            {
                case ConditionType.DestroyTargets:
                objectiveConditions[i] = new DestroyTargetsCondition(ObjectiveConditionData[i].Destructibles, (uint)((float)ObjectiveConditionData[i].RequiredTargets * targetMultiplier), ObjectiveConditionData[i].UseSeperateRequiredTargets, ObjectiveConditionData[i].GroupRequiredTargets);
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
                case ConditionType.EnableGameObjects:
                objectiveConditions[i] = new EnableGameObjectsCondition(ObjectiveConditionData[i].EnableGameObjects, ObjectiveConditionData[i].ObjectiveDescriptionKey, ObjectiveConditionData[i].SendMessageString);
                break;
                case ConditionType.SubscribeToGlobal:
                // A negative GlobalIndex means no global condition was chosen in the data, and
                // Begin stops with an exception.
                int index = ObjectiveConditionData[i].GlobalIndex;

                if (index >= 0)
                {
                    // Its completion state is read before anything else so that an already met
                    // condition can be replayed below; the shared condition is started only if it
                    // is not already running.
                    startComplete = globalObjective.objectiveConditions[index].Complete;

                    if (!globalObjective.objectiveConditions[index].Active)
                    {
                            globalObjective.objectiveConditions[index].Begin();
                    }

                    objectiveConditions[i] = new GlobalCondition(globalObjective.objectiveConditions[index]);
                }
                else
                {
                    throw new Exception("No Global Objective Condition selected!");
                }
                break;
                case ConditionType.WatchNarrative:
                objectiveConditions[i] = new WatchNarrativeCondition(ObjectiveConditionData[i].Narrative);
                break;
            }

            if(objectiveConditions[i] != null)
            {
                objectiveConditions[i].ConditionSuccess += OnConditionSuccess;
                objectiveConditions[i].ConditionFail += OnConditionFail;

                objectiveConditions[i].Begin();

                // active becomes true only when at least one condition was built, so
                // UpdateObjective does nothing for a step with no usable conditions.
                active = true;

                // Raising success straight after Begin ends the step at once, through
                // OnConditionSuccess, when its subscribed global condition was already complete.
                if (startComplete)
                    objectiveConditions[i].ConditionSuccess();
            }
        }

        MissionEvents.NewObjectiveBegin();
    }

    public void UpdateObjective()
    {
        if(active)
        {
            for (int i = 0; i < objectiveConditions.Length; ++i)
            {
                if (objectiveConditions[i] != null)
                {
                    objectiveConditions[i].UpdateCondition();
                }
            }
        }
    }

    /// <summary>
    /// A single condition succeeding completes the whole step: every condition, including the one
    /// that fired, is unhooked and stopped before the step reports success.
    /// </summary>
    protected void OnConditionSuccess()
    {
        for (int i = 0; i < ObjectiveConditionData.Count; ++i)
        {
            if (objectiveConditions[i] != null)
            {
                objectiveConditions[i].ConditionSuccess -= OnConditionSuccess;
                objectiveConditions[i].ConditionFail -= OnConditionFail;

                objectiveConditions[i].Stop();
            }
        }

        ObjectiveSuccess?.Invoke();
    }

    /// <summary>
    /// Mirrors the success path, so a failed step leaves no condition running or still calling
    /// back.
    /// </summary>
    protected void OnConditionFail()
    {
        for (int i = 0; i < ObjectiveConditionData.Count; ++i)
        {
            if (objectiveConditions[i] != null)
            {
                objectiveConditions[i].ConditionSuccess -= OnConditionSuccess;
                objectiveConditions[i].ConditionFail -= OnConditionFail;
            
                objectiveConditions[i].Stop();
            }
        }

        ObjectiveFail?.Invoke();
    }
}
