/*
 * Sets up the hub scene. In Awake it clears the stored map position and rotation, marks the
 * location as unset, records that the hub is loading, and tells each quest it entered the hub. In
 * Start it begins a session if none has started, then announces the return to the hub. All methods
 * are virtual so subclasses can extend this sequence.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Quests;

public class HubManager : MonoBehaviour
{
    public GameObject MainQuestAcceptButton;
    public AnimationCurve TestCurve;

    protected virtual void Awake()
    {
        PlayerData.MapLocation = new Vector3(0f, 0f, 0f);
        PlayerData.MapRotation = new Vector3(0f, 0f, 0f);
        PlayerData.LocationSet.Property = false;
        SecurePlayerPrefs.SetInt("LoadHub", 1);
        InitQuests();
    }

    protected virtual void InitQuests()
    {
        foreach (Quest quest in QuestManager.Quests)
        {
            Quest tempQuest = quest;
            // Null entries in the quest list are skipped.
            if (tempQuest != null)
            {
                tempQuest.QuestData.EnterHubMap();
            }
        }
    }

    protected virtual void OnEnable()
    {
        AnalyticsFacilitator.IAPLocation = "Hub";
    }

    protected virtual void Start()
    {
        // The session is started before ReturnToHub, so handlers of that event see a running
        // session.
        if (!Singleton<Account>.Instance.SessionStarted) { EventManager.SessionStart(); }
        EventManager.ReturnToHub();
    }

    public virtual void TESTLoadTutorial()
    {
        // Resets the tutorial to its first step before loading the tutorial map.
        PlayerPrefs.SetInt("TutorialIndex", 0);
        Singleton<LoadInScenes>.Instance.LoadMissionMapTutorial();
    }
}
