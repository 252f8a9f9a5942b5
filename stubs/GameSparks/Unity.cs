// Stand-in for the GameSparks SDK's Unity parts (GameSparksUnity, GameSparksSettings, GameSparks.Platforms): starting the component makes the local stand-in available.
using GameSparks.Core;
using UnityEngine;

public class GameSparksSettings
{
    public static GameSparksSettings Instance { get; } = new GameSparksSettings();
}

public class GameSparksUnity : MonoBehaviour
{
    public GameSparksSettings settings;

    public static GameSparksUnity Instance { get; private set; }

    /// <summary>A stable id for this install.</summary>
    public string DeviceID { get { return GS.DeviceId; } }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        GS.SetAvailable(true);
    }

    void OnDestroy()
    {
        if (Instance != this)
            return;
        Instance = null;
        GS.SetAvailable(false);
    }
}

namespace GameSparks.Platforms
{
    public interface IGameSparksTimer
    {
    }
}
