/*
 * Runs a mission as a chain of objectives played one at a time, alongside a global objective that
 * lasts for the whole mission. Start announces the mission, begins the global objective and then
 * the first objective. While active is true, Update ticks both each frame. Each objective reports
 * back through its ObjectiveSuccess and ObjectiveFail actions: success advances
 * CurrentObjectiveIndex and starts the next objective, and failure ends the mission. Outside code
 * can fail the mission through a player death or MissionEvents, or force completion, which pushes
 * every remaining objective to success.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Mission : MonoBehaviour
{
    [SerializeField] protected uint MissionNumber = 1;

    [SerializeField] protected List<MissionObjective> Objectives = new List<MissionObjective>();
    [SerializeField] protected List<ObjectiveConditionData> GlobalConditions = new List<ObjectiveConditionData>();
    [SerializeField] protected MissionDataObject Data;

    public int CurrentObjectiveIndex { get; protected set; }

    /// <summary>
    /// Returns null once CurrentObjectiveIndex has moved past the last objective, as happens after
    /// the final success.
    /// </summary>
    public MissionObjective CurrentMissionObjective
    {
        get
        {
            if(CurrentObjectiveIndex < Objectives.Count)
                return Objectives[CurrentObjectiveIndex];
            else
                return null;
        }
    }

    /// <summary>
    /// Gives 0 instead of throwing when the Objectives list is null.
    /// </summary>
    public int TotalObjectives { get { return Objectives?.Count ?? 0; } }

    [Serializable]
    public class MissionReward
    {
        [SerializeField] public int SoftCurrencyReward;
        [SerializeField] public int HardCurrencyReward;

        public MissionReward() { }

        public MissionReward(int soft, int hard)
        {
            SoftCurrencyReward = soft;
            HardCurrencyReward = hard;
        }
    }

    public class MissionData
    {
        public readonly string MissionTitle;
        public readonly string MissionDescription;
        public readonly uint MissionNumber;

        public readonly MissionReward EasyReward;
        public readonly MissionReward NormalReward;
        public readonly MissionReward HardReward;

        public MissionData(string missionTitle, string missionDescription, uint missionNumber, MissionReward easyReward, MissionReward normalReward, MissionReward hardReward)
        {
            MissionTitle = missionTitle;
            MissionDescription = missionDescription;
            MissionNumber = missionNumber;

            EasyReward = easyReward;
            NormalReward = normalReward;
            HardReward = hardReward;
        }

        /// <summary>
        /// Maps 0, 1 and 2 to the easy, normal and hard rewards; any other value gets a new reward
        /// with both currencies at 0.
        /// </summary>
        public MissionReward GetDifficultyReward(int difficulty)
        {
            switch(difficulty)
            {
                case 0:
                    return EasyReward;
                case 1:
                    return NormalReward;
                case 2:
                    return HardReward;
            }

            return new MissionReward();
        }
    }

    protected virtual void OnEnable()
    {
        // Handlers on static events stay attached until removed, so OnDisable removes exactly
        // these three.
        EventManager.OnPlayerKilled += MissionEvents_OnExternalFailMission;
        MissionEvents.OnExternalFailMission += MissionEvents_OnExternalFailMission;
        MissionEvents.OnExternalCompleteMission += MissionEvents_OnCompleteMission;
    }

    protected virtual void OnDisable()
    {
        EventManager.OnPlayerKilled -= MissionEvents_OnExternalFailMission;
        MissionEvents.OnExternalFailMission -= MissionEvents_OnExternalFailMission;
        MissionEvents.OnExternalCompleteMission -= MissionEvents_OnCompleteMission;
    }

    void MissionEvents_OnExternalFailMission()
    {
        OnObjectiveFail();
    }

    /// <summary>
    /// Each OnObjectiveSuccess call finishes one objective, and the loop stops when the last one
    /// sets active to false. Example: with three objectives and the index at 1, it runs twice.
    /// </summary>
    void MissionEvents_OnCompleteMission()
    {
        while(active)
        {
            OnObjectiveSuccess();
        }
    }

    protected virtual void Start()
    {
        string name = string.Empty;
        string descrip = string.Empty;
        MissionReward reward = new MissionReward();

        // Registers a MissionData made of empty strings, with one zero-valued reward shared by all
        // three difficulty slots.
        MissionEvents.RegisterMissionData(new MissionData(name, descrip, MissionNumber, reward, reward, reward));

        CurrentObjectiveIndex = 0;

        // The global objective must begin before the first objective, because
        // MissionObjective.Begin reads its condition list when a condition subscribes to a global
        // one.
        globalObjective = new GlobalMissionObjective(GlobalConditions);
        globalObjective.Begin();
        StartCurrentObjective();

        // active is true only while the index points at an objective, which lets Update and the
        // success path index Objectives without a range check.
        active = CurrentObjectiveIndex < Objectives.Count;

        MissionEvents.MissionBegin();
    }
    private bool active;

    private GlobalMissionObjective globalObjective;

    private void Update()
    {
        if(active)
        {
            Objectives[CurrentObjectiveIndex].UpdateObjective();
            globalObjective.UpdateObjective();
        }
    }

    /// <summary>
    /// Hooks this mission's handlers to the current objective before beginning it, because Begin
    /// can report success at once when a subscribed global condition is already complete.
    /// </summary>
    private void StartCurrentObjective()
    {
        Objectives[CurrentObjectiveIndex].ObjectiveSuccess += OnObjectiveSuccess;
        Objectives[CurrentObjectiveIndex].ObjectiveFail += OnObjectiveFail;
        Objectives[CurrentObjectiveIndex].Begin( ref globalObjective);
    }

    public Action ObjectiveSuccess;

    public void OnObjectiveSuccess()
    {
        // Handlers are removed from the finished objective before the index moves, so it can no
        // longer call back. Example: with three objectives at index 2, the index becomes 3, the
        // mission is marked complete and PreMissionComplete is raised. ObjectiveSuccess fires in
        // both branches.
        Objectives[CurrentObjectiveIndex].ObjectiveSuccess -= OnObjectiveSuccess;
        Objectives[CurrentObjectiveIndex].ObjectiveFail -= OnObjectiveFail;

        CurrentObjectiveIndex++;

        if(CurrentObjectiveIndex < Objectives.Count)
        {
            Debug.Log("OBJECTIVE " + CurrentObjectiveIndex + " COMPLETE");
            MissionEvents.ObjectiveComplete();
            StartCurrentObjective();
        }
        else
        {
            Debug.Log("MISSION COMPLETE");
            active = false;
            EventManager.PreMissionComplete();
        }

        ObjectiveSuccess?.Invoke();
    }

    private void OnObjectiveFail()
    {
        // When the mission is no longer active, the fail event is still raised, but no objective
        // handlers are touched.
        if (!active)
        {
            MissionEvents.MissionFail();
            return;
        }

        Objectives[CurrentObjectiveIndex].ObjectiveSuccess -= OnObjectiveSuccess;
        Objectives[CurrentObjectiveIndex].ObjectiveFail -= OnObjectiveFail;

        Debug.Log("MISSION FAIL");
        MissionEvents.MissionFail();
        active = false;
    }

    /// <summary>
    /// Collects the global conditions' spawner tags first, then each objective's tags in list
    /// order; duplicates are kept.
    /// </summary>
    public string[] GetSpawnerTags()
    {
        List<string> tags = new List<string>();

        for(int i = 0; i < GlobalConditions.Count; ++i)
        {
            tags.Add(GlobalConditions[i].SpawnerTag);
        }

        for (int i=0; i<Objectives.Count; ++i)
        {
            for(int j=0; j < Objectives[i].ObjectiveConditionData.Count; ++j)
            {
                tags.Add(Objectives[i].ObjectiveConditionData[j].SpawnerTag);
            }
        }

        return tags.ToArray();
    }

    public int GetMissionNumber
    {
        // Casts the serialized unsigned number to int.
        get { return (int)MissionNumber;        }
    }

    public bool IsActive
    {
        get { return active; }
    }
}
