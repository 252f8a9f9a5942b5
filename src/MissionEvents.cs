/*
 * Static event hub that links missions to the rest of the game. Each method raises its event and
 * does nothing when no handler is subscribed. Mission raises the begin, objective-complete, fail
 * and data-registration events, and it listens for the external fail and complete requests;
 * MissionObjective raises NewObjectiveBegin. Because the events are static, subscribers keep
 * receiving calls until they remove themselves, as Mission does in OnDisable.
 */
using WelbeVel;

public class MissionEvents
{
    public delegate void Event();
    public static event Event OnMissionComplete;
    public static event Event OnObjectiveComplete;
    public static event Event OnMissionFail;
    public static event Event OnMissionBegin;
    public static event Event OnNewObjectiveBegin;

    public static void AbortMission()
    {
        OnAbort?.Invoke();
    }
                  
    public static void MissionComplete()
    {
        OnMissionComplete?.Invoke();
    }

    public static void ObjectiveComplete()
    {
        OnObjectiveComplete?.Invoke();
    }

    public static void MissionFail()
    {
        OnMissionFail?.Invoke();
    }

    public static void MissionBegin()
    {
        OnMissionBegin?.Invoke();
    }

    public static void NewObjectiveBegin()
    {
        OnNewObjectiveBegin?.Invoke();
    }

    public delegate void GenericDoubleDelegate<T, Y>(T item1, Y item2);
    public static event GenericDoubleDelegate<string,string> OnForceObjectiveText;
    /// <summary>
    /// Hands a localisation key with fallback text to whichever handlers display objective text.
    /// </summary>
    public static void ForceObjectiveText(string localiseID, string defaultText)
    {
        OnForceObjectiveText?.Invoke(localiseID, defaultText);
    }

    public delegate void GenericDelegate<T>(T item);
    public static event GenericDelegate<Mission.MissionData> OnRegisterMissionData;
    public static event Event OnExternalFailMission;
    public static void ExternalFailMission()
    {
        OnExternalFailMission?.Invoke();
    }

    public delegate T ReturnDelegate<T>(T item);

    public static event Event OnExternalCompleteMission;
    /// <summary>
    /// Mission answers this by completing every remaining objective in turn.
    /// </summary>
    public static void ExternalCompleteMission()
    {
        OnExternalCompleteMission?.Invoke();
    }

    public static void RegisterMissionData(Mission.MissionData missionData)
    {
        OnRegisterMissionData?.Invoke(missionData);
    }

    public static event Event OnAbort;
    public static event Event OnClearEnableGameObjectsCondition;
    public static void ClearEnableGameObjectsCondition()
    {
        OnClearEnableGameObjectsCondition?.Invoke();
    }
}
