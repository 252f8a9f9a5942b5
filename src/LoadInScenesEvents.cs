using BehaviorDesigner.Runtime;
using UnityEngine;

/// <summary>
/// Call the loadmanager events from the rest of the game
/// this helps globalize the callable variables and functions that the loadInScenes manager uses regardless of scene
/// </summary>
public class LoadInScenesEvents : MonoBehaviour
{
    /// <summary>
    /// Static events, so any scene can raise them without holding a reference to the loader.
    /// </summary>
    public delegate void Event();
    /// <summary>
    ///  Called when loading a next mission
    /// </summary>
    public static event Event loadNextMission;
    /// <summary>
    ///  Called when restarting a mission
    /// </summary>
    public static event Event restartMission;

    public delegate void GenericDelegate<T>(T item);
    /// <summary>
    ///  Called when you set a choice for user
    /// </summary>
    public static event GenericDelegate<BehaviorDesigner.Runtime.SharedInt> SetDifficulty;
    public static event GenericDelegate<int> SetCampaign;
    public static event GenericDelegate<int> SetMission;
    

    /// <summary>
    /// Set campaign Event
    /// </summary>
    public static void Campain(int value)
    {
        if (SetCampaign != null)
            SetCampaign(value);
    }
    /// <summary>
    /// Set mission Event
    /// </summary>
    public static void Mission(int value)
    {
        if (SetMission != null)
            SetMission(value);
    }
    /// <summary>
    /// select difficulty settings
    /// </summary>
    public static void Difficulty(int value)
    {
        // The int is passed as SharedInt, which depends on that type's conversion from int.
        if (SetDifficulty != null)
            SetDifficulty(value);
    }
    /// <summary>
    /// Load next mission Event
    /// </summary>
    public static void NextMission()
    {
        if (loadNextMission != null)
            loadNextMission();
    }
    /// <summary>
    /// Restart Mission Event
    /// </summary>
    public static void RestartLevel()
    {
        if (restartMission != null)
            restartMission();
    }
}
