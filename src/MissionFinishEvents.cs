/*
 * Toggles object lists in two stages at mission end: MissionEvents complete or fail apply the
 * first pair of lists at once, and EventManager complete or fail apply the after-animation pair.
 * The animation callbacks run the after-animation toggles directly, show the win or fail screen,
 * then raise the EventManager event. The mission data raised through OnRegisterMissionData is
 * stored while the object is enabled.
 */
using UnityEngine;
using WelbeVel;
using static Mission;

public class MissionFinishEvents : MonoBehaviour
{

    /// <summary>
    /// Each outcome has an enable list and a disable list; empty arrays are fine, but any null
    /// entry would throw when toggled.
    /// </summary>
    public GameObject[] enableOnMissionComplete;
    public GameObject[] disableOnMissionComplete;
        
    public GameObject[] enableOnMissionFail;
    public GameObject[] disableOnMissionFail;

    public GameObject[] enableAfterMissionCompleteAnimation;
    public GameObject[] disableAfterMissionCompleteAnimation;

    public GameObject[] enableAfterMissionFailAnimation;
    public GameObject[] disableAfterMissionFailAnimation;


    /// <summary>
    /// Filled from OnRegisterMissionData; it stays null until that event is raised.
    /// </summary>
    protected MissionData _missionData;


#region Event methods
    private void OnEnable () 
    {
        Debug.Log("On Enable on: " + gameObject.name);
        
        MissionEvents.OnMissionComplete += MissionEvents_OnMissionComplete;
        MissionEvents.OnMissionFail += MissionEvents_OnMissionFail;

        EventManager.OnMissionComplete += EventManager_OnMissionComplete;
        EventManager.OnMissionFail += EventManager_OnMissionFail;

        // Objects shown on completion start hidden each time this component is enabled.
        for (int i = 0; i < enableOnMissionComplete.Length; i++)
            enableOnMissionComplete[i].SetActive(false);
    
        MissionEvents.OnRegisterMissionData += GetMissionData;
    }

    private void OnDisable()
    {
        MissionEvents.OnMissionComplete -= MissionEvents_OnMissionComplete;
        MissionEvents.OnMissionFail -= MissionEvents_OnMissionFail;

        EventManager.OnMissionComplete -= EventManager_OnMissionComplete;
        EventManager.OnMissionFail -= EventManager_OnMissionFail;

        MissionEvents.OnRegisterMissionData -= GetMissionData;
    }

    private void GetMissionData(MissionData MissionData)
    {
        _missionData = MissionData;
    }
    #endregion


    /// <summary>
    /// Call from the end screen
    /// </summary>
    public void TreasureAnimationFinished()
    {
        // Loads the mission map through the LoadInScenes singleton.
        Singleton<LoadInScenes>.Instance.LoadMissionMap();
    }

    /// <summary>
    /// Call from the complete Animation when its finished. Opens UI menu etc
    /// </summary>
    public void MissionCompleteAnimationFinished()
    {
        Debug.Log("Finished!");
        EventManager.ShowWinScreen();
        // Applies the after-animation toggles here before raising the event, so they take effect
        // even when this component is not subscribed.
        EventManager_OnMissionComplete();

        EventManager.MissionComplete();
    }



    /// <summary>
    /// Call from the failed Animation when its finished. Opens UI menu etc
    /// </summary>
    public void MissionFailAnimationFinished()
    {
        Debug.Log("Finished!");
        EventManager.ShowFailScreen();
        // Same order as completion: screen, direct toggles, then the fail event.
        EventManager_OnMissionFail();

        EventManager.MissionFail();
    }

#region Enable and disable on complete
    
    private void MissionEvents_OnMissionComplete()
    {
        for (int i = 0; i < enableOnMissionComplete.Length; i++)
            enableOnMissionComplete[i].SetActive(true);

        for (int i = 0; i < disableOnMissionComplete.Length; i++)
            disableOnMissionComplete[i].SetActive(false);
    }
    
    private void MissionEvents_OnMissionFail()
    {
        for (int i = 0; i < enableOnMissionFail.Length; i++)
            enableOnMissionFail[i].SetActive(true);

        for (int i = 0; i < disableOnMissionFail.Length; i++)
            disableOnMissionFail[i].SetActive(false);
    }

    private void EventManager_OnMissionFail()
    {
        for (int i = 0; i < enableAfterMissionFailAnimation.Length; i++)
            enableAfterMissionFailAnimation[i].SetActive(true);

        for (int i = 0; i < disableAfterMissionFailAnimation.Length; i++)
            disableAfterMissionFailAnimation[i].SetActive(false);
    }
    
    private void EventManager_OnMissionComplete()
    {
        for (int i = 0; i < enableAfterMissionCompleteAnimation.Length; i++)
            enableAfterMissionCompleteAnimation[i].SetActive(true);

        for (int i = 0; i < disableAfterMissionCompleteAnimation.Length; i++)
            disableAfterMissionCompleteAnimation[i].SetActive(false);      
    }
#endregion
}
