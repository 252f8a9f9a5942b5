/*
 * Runs the multiplayer side of a match on GameSparks real-time packets. Incoming packets are
 * dispatched by op code. A scene-load request loads the game scene and reports completion to all
 * peers. Time-sync packets measure latency and compute the match time left. Transform and fire
 * packets go to registered player ships. Spawn and score packets update positions and a shared
 * score list, which is re-sorted and broadcast through EventManager. Ships register as they spawn,
 * keyed by their network object ID. Spawn positions that arrive outside Playing are buffered until
 * the state becomes Playing or the ship registers, and CleanUp returns to matchmaking and clears
 * this per-match state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using GameSparks.RT;
using DaldeRio.Networking;
using UnityEngine;
using UnityEngine.SceneManagement;
using WelbeVel;
using WelbeVel.UI;
using Debug = UnityEngine.Debug;

using GameSparks.Core;

public class PiratesNetworkGameHandler : DaldeRio.Networking.NetworkGameHandler
{
    #region Fields

    /// <summary>
    /// Singleton reference, set in Awake by the first instance to wake.
    /// </summary>
    private static PiratesNetworkGameHandler _piratesInstance;

    public static PiratesNetworkGameHandler PiratesInstance => _piratesInstance;

    /// <summary>
    /// Ships keyed by the ID of their NetworkGameObject. The spawned event fills it, and the
    /// destroyed event and CleanUp empty it.
    /// </summary>
    private Dictionary<string, NetworkPlayerShip> playerObjects = new Dictionary<string, NetworkPlayerShip>();

    /// <summary>
    /// Spawn positions keyed by player ID. An entry is consumed once, either when the state becomes
    /// Playing with its ship registered or when that ship registers.
    /// </summary>
    private Dictionary<string, Vector3> spawnData = new Dictionary<string, Vector3>();

    /// <summary>
    /// Both are in milliseconds, set by CalculateTimeDelta; latency is half of the round trip.
    /// </summary>
    private int latency = 0;
    private int roundTrip = 0;

    /// <summary>
    /// Set from TimeServerSync3 packets and read by SyncClock, which treats them as milliseconds;
    /// both stay zero until that packet first arrives.
    /// </summary>
    private long serverStartTime;
    private long serverMatchTime;

    private bool timerStarted = false;

    /// <summary>
    /// Unix epoch in UTC, the base of GetTimeStamp.
    /// </summary>
    private readonly DateTime beginTime = new DateTime( 1970, 1 , 1, 0, 0, 0, DateTimeKind.Utc ); 

    /// <summary>
    /// One entry per player, re-sorted with SortScores.NetworkSort after each batch of changes here
    /// and handed out by reference to score requests.
    /// </summary>
    private List<NetworkScores> playerScores = new List<NetworkScores>();

    private NetworkPlayerShip localPlayer;

    private bool _isClanBattleInProgress;
    public bool IsClanBattleInProgress => _isClanBattleInProgress;
 
    private string _localPlayerClanName;
    public string LocalPlayersLocalPlayerClanName => _localPlayerClanName;

    /// <summary>
    /// True while LoadScene loads the game scene, so a repeated LoadScene packet does not start a
    /// second load.
    /// </summary>
    private bool loading = false;

    #endregion

    #region Mono Behaviour


    /// <summary>
    /// Each subscription here is removed in OnDisable. AuthenticateUser.Instance must already exist
    /// when this component is enabled, because its Facebook member is dereferenced directly.
    /// </summary>
    private void OnEnable()
    {
        NetworkEvents.OnAuthenticated += NetworkEvents_OnAuthorized;
        NetworkEvents.OnClanBattleStarted += NetworkEvents_OnClanBattleStarted;
        NetworkEvents.OnClanInfoReceived += NetworkEvents_OnClanInfoReceived;

        EventManager.OnNetworkPlayerDestroyed += NetworkEvents_OnPlayerDestroyed;
        EventManager.OnNetworkPlayerSpawned += NetworkEvents_OnPlayerSpawned;
        EventManager.OnNetworkPlayerRequestRespawn += NetworkEvents_OnRequestRespawn;
        
        EventManager.NetworkOnRequestScores += NetworkEvents_OnRequestScores;
        EventManager.NetworkOnRequestScore += NetworkEvents_OnRequestScore;

        GameSparks.Api.Messages.MatchUpdatedMessage.Listener += OnMatchUpdated;
        GameSparks.Api.Messages.MatchFoundMessage.Listener += OnMatchFound;

        AuthenticateUser.Instance.Facebook.OnLoggedInSuccessfully += FacebookEvent_UserLoggedIn;
    }

    private void OnDisable()
    {
        EventManager.OnNetworkPlayerSpawned -= NetworkEvents_OnPlayerSpawned;
        EventManager.OnNetworkPlayerDestroyed -= NetworkEvents_OnPlayerDestroyed;
        
        NetworkEvents.OnAuthenticated -= NetworkEvents_OnAuthorized;
        NetworkEvents.OnClanBattleStarted -= NetworkEvents_OnClanBattleStarted;
        NetworkEvents.OnClanInfoReceived -= NetworkEvents_OnClanInfoReceived;
        EventManager.OnNetworkPlayerRequestRespawn -= NetworkEvents_OnRequestRespawn;


        EventManager.NetworkOnRequestScores -= NetworkEvents_OnRequestScores;
        EventManager.NetworkOnRequestScore -= NetworkEvents_OnRequestScore;


        GameSparks.Api.Messages.MatchUpdatedMessage.Listener -= OnMatchUpdated;
        GameSparks.Api.Messages.MatchFoundMessage.Listener -= OnMatchFound;

        AuthenticateUser.Instance.Facebook.OnLoggedInSuccessfully -= FacebookEvent_UserLoggedIn;
    }

    /// <summary>
    /// Authorizes silently as a registration with an empty user ID. The base quick-game request
    /// runs only inside the authorization callback, so matchmaking waits for authorization.
    /// </summary>
    public override void CreateQuickGame(uint maxOpponents, uint skillLevel, uint variant = 0)
    {
        multiplayerClient.Authorize(true,
            s =>
            {
                Debug.Log("Authorized " + s);
                base.CreateQuickGame(maxOpponents, skillLevel, variant);
            }, String.Empty, DaldeRio.Networking.AuthType.Register);
    }

    /// <summary>
    /// Each key under PlayerStats is a player ID whose value must hold Name, Kills and Deaths,
    /// since they are read by indexer without checks. The entries are appended, then the list is
    /// sorted and broadcast.
    /// </summary>
    void OnMatchFound(GameSparks.Api.Messages.MatchFoundMessage message)
    {
        GSData gsdata = message.MatchData.GetGSData("PlayerStats");

        foreach (KeyValuePair<string, object> data in gsdata.BaseData)
        {
            string playerID = data.Key;
            GSData values = (GSData)data.Value;

            string playerName = (values.BaseData["Name"]).ToString();
            int playerKills = Convert.ToInt32(values.BaseData["Kills"]);
            int playerDeaths = Convert.ToInt32(values.BaseData["Deaths"]);

            playerScores.Add(new NetworkScores(playerID, playerName, playerKills, playerDeaths));
        }

        SortScores.NetworkSort(playerScores);

        EventManager.NetworkScoresUpdated(playerScores);
    }

    /// <summary>
    /// base.Awake runs before the duplicate check, so a second instance still runs the base setup
    /// before its GameObject is destroyed.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (_piratesInstance == null)
        {
            _piratesInstance = this;
        }
        else
        {
            Debug.LogError("PiratesNetworkGameHandler: Second instance detected !");
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Adds an entry only for participants whose ID is not already listed, so repeated match
    /// updates do not duplicate players.
    /// </summary>
    void OnMatchUpdated(GameSparks.Api.Messages.MatchUpdatedMessage message)
    {
        foreach (GameSparks.Api.Messages.MatchUpdatedMessage.
            _Participant opponent in message.Participants)
        {
            if (playerScores.Find(x => x.PlayerID == opponent.Id) == null)
            {
                playerScores.Add(new NetworkScores(opponent.Id, opponent.DisplayName));
            }
        }

        SortScores.NetworkSort(playerScores);

        EventManager.NetworkScoresUpdated(playerScores);
    }


    /// <summary>
    /// Hands over the live list, so the caller also sees later changes made here.
    /// </summary>
    void NetworkEvents_OnRequestScores(Action<List<NetworkScores>> callback)
    {
        callback.Invoke(playerScores);
    }

    private void NetworkEvents_OnAuthorized(AuthType type, bool success)
    {
        if (success)
        {
            Social.CreateLeaderboard().LoadScores(null);
            ClanInfo(null);
        }
    }

    /// <summary>
    /// If no entry matches, only an error is logged and the callback is never invoked.
    /// </summary>
    void NetworkEvents_OnRequestScore(string playerID, Action<NetworkScores> callback)
    {
        NetworkScores tempScore = playerScores.Find(x => x.PlayerID == playerID);

        if (tempScore != null)
        {
            callback.Invoke(tempScore);
        }
        else
        {
            Debug.LogError("Could not find Score");
        }
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Left empty so that the base connection step is deferred; LoadScene calls
    /// base.OnRoomConnectedSuccess once the game scene has loaded.
    /// </summary>
    protected override void OnRoomConnectedSuccess()
    {
    }

    public override void OnRealTimeMessageReceived(bool isReliable, string senderId, RTPacket data)
    {
        switch (data.OpCode)
        {
            // The loading flag drops repeat packets while a load is running. The state switches to
            // LoadingGame before the coroutine starts.
            case OperationCode.LoadScene:
                if (!loading)
                {
                    gameState = GameState.LoadingGame;
                    StartCoroutine(LoadScene((int)data.Data.GetInt(1)));
                }
                break;

            case OperationCode.TimeServerSync:
                CalculateTimeDelta(data);
                break;

            case OperationCode.TimeServerSync2:
                SyncClock(data);
                break;

            // Stores the match start time from key 1 and the match length from key 2 for later
            // SyncClock packets.
            case OperationCode.TimeServerSync3:

                serverStartTime = (long)data.Data.GetLong(1);
                serverMatchTime = (long)data.Data.GetLong(2);

                break;

            case OperationCode.TimeServerSync4:
                Debug.Log("Timer ended!");
                break;

            case OperationCode.PlayerFire:

		        // Returning here instead of breaking also skips base.OnRealTimeMessageReceived for
		        // fire and transform packets received outside Playing.
		        if( gameState != GameState.Playing ) { return; }

                ReceiveFireCommand(data.Data);

                break;

            case OperationCode.PlayerTransform:

                if( gameState != GameState.Playing ) { return; }

                RTData rtData = data.Data;

                string playerID = rtData.GetString(1);

                NetworkPlayerShip player;

                // Transform packets name the ship in key 1 by the key it was registered under in
                // playerObjects.
                if (playerObjects.TryGetValue(playerID, out player))
                {
                    if (data.OpCode == OperationCode.PlayerTransform)
                    {
                        player.OnSync(rtData);
                    }
                }
                else
                {
                    Debug.LogError("Player Object does not exist");
                }
                break;

            case OperationCode.PlayerSpawn:
                rtData = data.Data;

                playerID = rtData.GetString(1);

                // Keys 2, 4 and 3 become x, y and z, and a missing value becomes 0. Example: key 2
                // = 5, key 3 = 7 and key 4 = 1 give (5, 1, 7).
                Vector3 spawnpos = new Vector3(rtData.GetFloat(2) ?? 0f, rtData.GetFloat(4) ?? 0f, rtData.GetFloat(3) ?? 0f);
                // Outside Playing the position is buffered; OnGameStateChanged or the ship's
                // registration applies it later.
                if( gameState != GameState.Playing )
                {
                    // A second spawn for the same player arriving before the first is applied
                    // replaces it.
                    spawnData[playerID] = spawnpos;
                }
                else
                {
                    SendSpawnCommand(playerID, spawnpos);
                }
                break; 

            case OperationCode.PlayerScoreUpdate:
                rtData = data.Data;

                // Key 1 holds the entry count, and entry i reads its ID, kills and deaths from
                // keys 2+3i, 3+3i and 4+3i. Example: two entries use keys 2 to 4 and 5 to 7. IDs
                // that are not in the list are skipped.
                int countScoreUpdates = rtData.GetInt(1) ?? 0;

                for (uint i = 0; i < countScoreUpdates; i++)
                {
                    playerID = rtData.GetString((i * 3) + 2);

                    NetworkScores tempScore =
                        playerScores.Find(x => x.PlayerID == playerID);

                    if (tempScore != null)
                    {
                        tempScore.Kills = rtData.GetInt((i * 3) + 3) ?? 0;
                        tempScore.Deaths = rtData.GetInt((i * 3) + 4) ?? 0;
                    }
                }

                SortScores.NetworkSort(playerScores);

                EventManager.NetworkScoresUpdated(playerScores);
                break;
        }

        // Every packet not returned early above also reaches the base handler, including op codes
        // not handled here.
        base.OnRealTimeMessageReceived(isReliable, senderId, data);
    }

    /// <summary>
    /// Looks the ship up by ID and starts it at the position. The score screen is closed even when
    /// no ship was found.
    /// </summary>
    void SendSpawnCommand(string playerID, Vector3 pos)
    {
        NetworkPlayerShip player = GetPlayerByNetworkID(playerID);

        if (player != null)
        {
            player.OnSpawn(pos);
        }
        else
        {
            Debug.LogError("Player Object for Spawn Command does not exist");
        }

        MenuManager.Instance.CloseMenu("ScoreScreen");
    }

    void ReceiveFireCommand(RTData data)
    {
        string dataStr = data.GetString(1);

        NetworkPlayerShip player;

        if (playerObjects.TryGetValue(dataStr, out player))
        {
            player.OnFire((SlotType) data.GetInt(2));
        }
        else
        {
            Debug.LogError("Player Object does not exist");
        }

        // After the shooter (key 1) and slot (key 2), key 3 holds the hit count. Hits start at key
        // 4 with a stride of 3, each reading three keys. Example: hit 0 reads 4, 5, 6 and hit 1
        // reads 7, 8, 9.
        int size = data.GetInt(3) ?? 0;

        for (int i = 0; i < size; i++)
        {
            dataStr = data.GetString((uint) (4 + (i * 3) + 0));

            player = GetPlayerByNetworkID(dataStr);

            if (player != null)
            {
                // The dead flag counts only when it equals 1. A missing flag or health value reads
                // as 0.
                int isDead = data.GetInt((uint) (5 + (i*3) + 0)) ?? 0;
                int newHealth = data.GetInt((uint)(6 + (i*3) + 0)) ?? 0;
                Debug.Log("Health for: " + dataStr + " is now: " + newHealth);
                player.OnDamage(isDead == 1, newHealth);
            }
            else
            {
                Debug.LogError("Damaged Player Object does not exist");
            }
        }
    }

    /// <summary>
    /// First takes the ship whose network ID matches. A ship whose player ID matches then replaces
    /// it. The result is null when neither matches.
    /// </summary>
    protected NetworkPlayerShip GetPlayerByNetworkID(string id)
    {
        NetworkPlayerShip player = null;

        player = playerObjects.FirstOrDefault(x => x.Value.GetNetworkID == id).Value;

        foreach (KeyValuePair<string, NetworkPlayerShip> item in playerObjects)
        {
            if (item.Value.GetPlayerID == id)
            {
                player = item.Value;
                break;
            }
        }

        return player;
    }

    /// <summary>
    /// Runs only when the NetworkGame scene is not yet loaded; otherwise it ends without effect.
    /// After loading, it makes the scene active, initializes the arena and runs the deferred base
    /// connection step. It then clears the loading flag, sends LoadSceneComplete to all peers and
    /// starts the time-stamp loop.
    /// </summary>
    IEnumerator LoadScene(int index)
    {
        string name = "NetworkGame";

        if (!SceneManager.GetSceneByName("NetworkGame").isLoaded)
        {
            loading = true;

            AsyncOperation _async = new AsyncOperation();

            _async = SceneManager.LoadSceneAsync(name, LoadSceneMode.Single);

            while (!_async.isDone)
            {
                yield return null;
            }

            Scene nextScene = SceneManager.GetSceneByName(name);

            if (nextScene.IsValid())
            {
                SceneManager.SetActiveScene(nextScene);
            }

            NetworkArena.Instance.Initialize();

            base.OnRoomConnectedSuccess();

            loading = false;

            NetworkWriter writer = new NetworkWriter(32);
            writer.Write((byte)OperationCode.LoadSceneComplete);

            SendMessageToAll(true, writer.ToArray());

            // Started by name so that OnLeftRoom can stop it with StopCoroutine using the same
            // name.
            StartCoroutine("SendTimeStamp");
        }
    }

    protected override void OnGameStateChanged(GameState newGameState)
    {
        switch (newGameState)
        {
            case GameState.None:
                break;
            case GameState.SettingUp:
                break;
            case GameState.LoadingGame:
                break;
		    case GameState.Spectator:

                // A spectator sees the score screen opened on the current match panel;
                // SendSpawnCommand closes it again on the next spawn.
                MenuInfo scorescreenMenuInfo = MenuManager.Instance.OpenMenu("ScoreScreen", false);
                UISwitchMenu scorescreenSwitchMenu = scorescreenMenuInfo.MenuRect.GetComponent<UISwitchMenu>();

                if (scorescreenSwitchMenu != null)
                {
                    scorescreenSwitchMenu.SetSelection((int) UISwitchMenu.MenuPanel.CurrentMatch);
                }

                break;
            // Entering Playing applies each buffered spawn whose ship is already registered.
            // Entries without a ship stay until that ship spawns.
            case GameState.Playing:
                foreach (KeyValuePair<string, NetworkPlayerShip> item in playerObjects)
                {
                    string playerID = item.Value.GetPlayerID;

                    Vector3 position;
                    if (spawnData.TryGetValue(playerID, out position))
                    {
                        SendSpawnCommand(playerID, position);

                        spawnData.Remove(playerID);
                    }
                }
                break;
            case GameState.Finished:
                break;
            case GameState.SetupFailed:
                break;
            case GameState.Aborted:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Packs the arguments into RTData keys in order. The casts unbox, so each argument must be
    /// boxed as exactly the cast type, for example a byte for data[3] in transform packets. Other
    /// op codes send nothing.
    /// </summary>
    public override void SendMessageToServer(int opCode, bool isReliable, params object[] data)
    {
        switch (opCode)
        {
            // Transform updates go unreliably to peer 0 with the sender's current timestamp in key
            // 2. Arguments 0 to 9 fill key 1 and keys 3 to 11.
            case OperationCode.PlayerTransform:
                RTData sendData = new RTData();
                sendData.SetString(1, (string) data[0]);
                sendData.SetLong(2, GetTimeStamp());
                sendData.SetLong(3, (long)data[1]);
                sendData.SetFloat(4, (float) data[2]);
                sendData.SetInt(5, (byte) data[3]);
                sendData.SetFloat(6, (float)data[4]);
                sendData.SetFloat(7, (float)data[5]);
                sendData.SetFloat(8, (float)data[6]);
                sendData.SetFloat(9, (float)data[7]);
                sendData.SetFloat(10, (float)data[8]);
                sendData.SetFloat(11, (float)data[9]);
                GameSparksRTUnity.Instance.SendData(OperationCode.PlayerTransform,
                    GameSparks.RT.GameSparksRT.DeliveryIntent.UNRELIABLE,
                    sendData, new int[] { 0 });
                break;
            // Fire commands go reliably and carry only the shooter ID in key 1 and an int in key
            // 2.
            case OperationCode.PlayerFire:
                sendData = new RTData();
                sendData.SetString(1, (string)data[0]);
                sendData.SetInt(2, (int)data[1]);
                GameSparksRTUnity.Instance.SendData(OperationCode.PlayerFire,
                    GameSparks.RT.GameSparksRT.DeliveryIntent.RELIABLE, sendData, new int[] { 0 });
                break;
        }
    }

    /// <summary>
    /// Clears the peer's game objects only when NetworkGameObjects has an instance; the base
    /// handler is not called.
    /// </summary>
    public override void OnPeerDisconnected(string peerID)
    {
        if (NetworkGameObjects.Instance != null)
        {
            NetworkGameObjects.Instance.ClearGameObjectsOfPeer(peerID);
        }
    }

    /// <summary>
    /// After the base cleanup, loads the matchmaking scene if it is not already loaded. It then
    /// resets the per-match fields, so the next match starts with empty ship, spawn and score
    /// collections.
    /// </summary>
    public override void CleanUp()
    {
        base.CleanUp();

        string scene = "MatchMaker";

        if (!SceneManager.GetSceneByName(scene).isLoaded)
        {
            SceneManager.LoadSceneAsync(scene, LoadSceneMode.Single);
        }

        timerStarted = false;

        playerObjects.Clear();

        spawnData.Clear();

        playerScores.Clear();

        localPlayer = null;
    }

    public override void OnLeftRoom()
    {
        base.OnLeftRoom();

        StopCoroutine("SendTimeStamp");

        // Reloads the leaderboard scores, with no callback, after leaving the room.
        Social.CreateLeaderboard().LoadScores(null);
    }

    /// <summary>
    /// First authorizes silently as a registration. Only if that succeeds and Facebook reports a
    /// login is GameSparks authorized a second time with the Facebook access token.
    /// </summary>
    public override void OnNetworkAvailable()
    {
        base.OnNetworkAvailable();

        Authorize(true, success =>
        {
            if (success && AuthenticateUser.Instance.Facebook.IsLoggedIn())
            {
                Debug.Log("PiratesNetworkHandler: Authorizing GameSparks with Facebook.");
                multiplayerClient.Authorize(true,
                    (s) =>
                    {
                    }, AuthenticateUser.Instance.Facebook.AccessToken, DaldeRio.Networking.AuthType.Facebook);
            }
        }, string.Empty, DaldeRio.Networking.AuthType.Register);
    }

    public override void Authorize(bool silent, Action<bool> mAuthCallback, string uid = "",
        DaldeRio.Networking.AuthType type = DaldeRio.Networking.AuthType.Register)
    {
        multiplayerClient.Authorize(silent, mAuthCallback, uid, type);
    }

    /// <summary>
    /// Unloads the game scene after the base quit.
    /// </summary>
    public override void Quit()
    {
        base.Quit();

        SceneManager.UnloadSceneAsync("NetworkGame");
    }

    #endregion

    #region Coroutine

    /// <summary>
    /// While the state is Playing, sends the local timestamp unreliably to peer 0 every five
    /// seconds. The loop ends as soon as the state is not Playing at a check, including the first
    /// check. CalculateTimeDelta treats key 1 of an incoming TimeServerSync packet as such a
    /// timestamp.
    /// </summary>
    IEnumerator SendTimeStamp()
    {
        WaitForSeconds wfs = new WaitForSeconds(5f);

        while (gameState == GameState.Playing)
        {
            // The using block disposes the RTData after each send.
            using (RTData data = RTData.Get())
            {
                data.SetLong(1, GetTimeStamp());
                GameSparksRTUnity.Instance.SendData(OperationCode.TimeServerSync,
                    GameSparks.RT.GameSparksRT.DeliveryIntent.UNRELIABLE,
                    data, new int[] { 0 });

            }
            yield return wfs;
        }
    }
    #endregion

    /// <summary>
    /// The round trip is the current time minus the timestamp in key 1. Example: a timestamp of
    /// 1000 received at 1240 gives a round trip of 240 ms and a latency of 120.
    /// </summary>
    public void CalculateTimeDelta(RTPacket _packet)
    {
        long timeNow = GetTimeStamp();
        roundTrip = (int)(timeNow - (long)_packet.Data.GetLong(1));
        latency = roundTrip / 2;
    }

    /// <summary>
    /// Time left is the match length minus the time elapsed from serverStartTime to the host start
    /// in key 1. Example: start 10000, length 300000 and key 1 = 70000 give 60000 elapsed and
    /// 240000 left, reported as 240 seconds. The integer division drops leftover milliseconds.
    /// </summary>
    private void SyncClock(RTPacket _packet)
    {
        long hostMatchStart = (long)_packet.Data.GetLong(1);
        long timeElapsed = hostMatchStart - serverStartTime;
        long hostMatchTime = serverMatchTime - timeElapsed;

        EventManager.NetworkMatchTimeLeftUpdated((int)(hostMatchTime / 1000));
    }

    /// <summary>
    /// Milliseconds since the Unix epoch in UTC, sent with transform and time-sync packets.
    /// </summary>
    public override long GetTimeStamp()
    {
        return (long)(DateTime.UtcNow - beginTime).TotalMilliseconds;
    }

    #region Facebook Event

    /// <summary>
    /// Authorizes with the Facebook access token; the empty callback ignores the result.
    /// </summary>
    private void FacebookEvent_UserLoggedIn()
    {
        Authorize(true, (isSuccessful) =>
        {
        }, AuthenticateUser.Instance.Facebook.AccessToken, AuthType.Facebook);
    }

    #endregion

    #region Network Events

    /// <summary>
    /// Dictionary.Add throws if a ship with the same network object ID is already registered. The
    /// owned ship becomes the local player. Any buffered spawn for its player ID is applied at
    /// once, whatever the game state.
    /// </summary>
    private void NetworkEvents_OnPlayerSpawned(
        Transform player)
    {
        NetworkPlayerShip newPlayerShip = player.GetComponent<NetworkPlayerShip>();

        NetworkGameObject gameObject = player.GetComponent<NetworkGameObject>();

        playerObjects.Add(gameObject.ID, newPlayerShip);

        if (gameObject.IsOwner())
        {
            localPlayer = newPlayerShip;
        }

        Vector3 _tempPos;
        string playerID = newPlayerShip.GetPlayerID;
        if (spawnData.TryGetValue(playerID, out _tempPos))
        {
            SendSpawnCommand(playerID, _tempPos);

            spawnData.Remove(playerID);
        }
    }

    /// <summary>
    /// Removing an unknown ID has no effect, and objects without a NetworkGameObject are ignored.
    /// </summary>
    private void NetworkEvents_OnPlayerDestroyed(Transform player)
    {
        if (player != null && playerObjects != null)
        {
            NetworkGameObject gameObject = player.GetComponent<NetworkGameObject>();

            if (gameObject != null)
            {
                playerObjects.Remove(gameObject.ID);
            }
        }
    }

    /// <summary>
    /// A spectator switches back to Playing before the empty PlayerSpawn request goes reliably to
    /// peer 0.
    /// </summary>
    private void NetworkEvents_OnRequestRespawn()
    {
		if( gameState == GameState.Spectator )
		{
	        SwitchGameState(GameState.Playing);
		}

        RTData data = new RTData();
        GameSparksRTUnity.Instance.SendData(OperationCode.PlayerSpawn, GameSparksRT.DeliveryIntent.RELIABLE, data, new int[] { 0 });
    }

    private void NetworkEvents_OnClanBattleStarted(ClanBattleInvitation invitation)
    {
        this._isClanBattleInProgress = true;
    }

    private void NetworkEvents_OnClanInfoReceived(ClanInfo clanInfo)
    {
        this._localPlayerClanName = clanInfo.clanName;
    }

    #endregion
}
