/*
 * Flat serializable record for one objective condition: ConditionType names the kind, and the
 * settings for all kinds sit side by side in one record, grouped by the comments.
 */
using UnityEngine;
using WelbeVel.Tutorial;

[System.Serializable]
public class ObjectiveConditionData
{
    [SerializeField]
    public ConditionType ConditionType;

    //DestroyTargetsCondition
    public MissionDestructibles[] Destructibles;
    public uint RequiredTargets;
    public uint[] GroupRequiredTargets;
    public bool UseSeperateRequiredTargets;

    //ReachDestinationCondition
    public Transform Destination;

    //TimeLimitCondition
    public float TimeLimit;
    public bool SuccessOnZero;

    public string SpawnerTag;
    public int GlobalIndex;

    public GameObject[] EnableGameObjects;
    public string ObjectiveDescriptionKey;
    public string SendMessageString;

    //Narrative
    public TutorialChapter Narrative;
}
