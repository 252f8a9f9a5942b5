/*
 * Switches menu screens to follow the network game state and fills the display-name field after a
 * successful authentication. It also exposes button handlers for matchmaking, renaming,
 * registering and a GameSparks save/load round trip. The authentication handler is subscribed in
 * OnEnable and removed in OnDisable, so it only runs while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using DaldeRio.Networking;
using WelbeVel.UI;

public class MatchMakerUI : NetworkMenuHandler
{
    /// <summary>
    /// Menu ids for each state. A null or empty id is skipped by OpenMenu, so the current menu
    /// stays open.
    /// </summary>
    [MenuName]
    public string NoneScreen;
    [MenuName]
    public string SettingUpScreen;
    [MenuName]
    public string LoadingGameScreen;
    [MenuName]
    public string PlayingScreen;
    [MenuName]
    public string FinishedScreen;
    [MenuName]
    public string SetupFailedScreen;

    public InputField DisplayName;

    protected override void OnEnable()
    {
        base.OnEnable();
        NetworkEvents.OnAuthenticated += NetworkEvents_OnAuthenticated;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        NetworkEvents.OnAuthenticated -= NetworkEvents_OnAuthenticated;
    }

    void NetworkEvents_OnAuthenticated(AuthType type, bool isSuccess)
    {
        Debug.Log("MatchMakerUI: Authenticated: " + isSuccess);

        if (DisplayName != null && isSuccess)
        {
            // The name comes from the active Social platform's local user.
            DisplayName.text = Social.Active.localUser.userName;
        }
    }

    protected override void OnNetworkGameStateChanged(NetworkGameHandler.GameState state)
    {
        base.OnNetworkGameStateChanged(state);

        switch (state)
        {
            case NetworkGameHandler.GameState.None:
                {
                    OpenMenu(NoneScreen);
                    break;
                }
            case NetworkGameHandler.GameState.SettingUp:
                {
                    OpenMenu(SettingUpScreen);
                    break;
                }
            case NetworkGameHandler.GameState.LoadingGame:
                {
                    OpenMenu(LoadingGameScreen);
                    break;
                }
            case NetworkGameHandler.GameState.Playing:
                {
                    OpenMenu(PlayingScreen);
                    break;
                }
            case NetworkGameHandler.GameState.Finished:
                {
                    OpenMenu(FinishedScreen);
                    break;
                }
            case NetworkGameHandler.GameState.SetupFailed:
                {
                    OpenMenu(SetupFailedScreen);
                    break;
                }
            // An aborted game returns to the same screen as None.
            case NetworkGameHandler.GameState.Aborted:
                {
                    OpenMenu(NoneScreen);
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Reports success without doing any work.
    /// </summary>
    protected override bool Login()
    {
        return true;
    }

    protected override void OnStatusUpdated(string status)
    {
        base.OnStatusUpdated(status);
    }

    void OpenMenu(string id, bool closeParent = true)
    {
        if (!string.IsNullOrEmpty(id))
        {
            MenuManager.Instance.OpenMenu(id, closeParent, true);
        }
    }

    /// <summary>
    /// The league is read from the local user's score on a newly created leaderboard. That score
    /// must be a GameSparksScore. The overload receives 4, the league and the variant, with the
    /// last two cast to uint.
    /// </summary>
    public void StartMatchMaking(int variant = 0)
    {
        var lb = Social.CreateLeaderboard();
        GameSparksScore score = lb.localUserScore as GameSparksScore;

        if (score != null)
        {
            StartMatchMaking(4, (uint)score.league, (uint)variant);
        }
        else
        {
            Debug.LogError("MatchMakerUI: Wrong leaderboard in use ! Need GameSparksLeaderboard.");
        }
    }

    public void OnChangeDisplayName(string name)
    {
        NetworkGameHandler.Instance.ChangeDisplayName(name);
    }

    public void Authenticate()
    {
        // Authorizes with AuthType.Register.
        NetworkGameHandler.Instance.Authorize(true, null, string.Empty, AuthType.Register);
    }

    public void Save()
    {
        // Writes 2 under the key "SavedShip". Query reads that key back through a callback and
        // logs the value.
        GameSparksDatabase.SaveValue("SavedShip", 2);
    }

    public void Query()
    {
        GameSparksDatabase.LoadIntValue("SavedShip", delegate (int value) {
            Debug.Log("Saved ship is: " + value);
        });
    }

    public void Query(string path)
    {
    }

    public void Load()
    {
    }
}
