/*
 * Wraps a pluggable multiplayer transport in a scene singleton that tracks match state, routes
 * incoming realtime messages and passes on matchmaking, chat, clan and invitation requests. Awake
 * keeps the first instance as Instance, and Start initializes the transport. The transport is
 * built lazily from transportType the first time multiplayerClient is read. It reports back
 * through the ITransportListener callbacks, which update isConnected and gameState and raise
 * NetworkEvents. SwitchGameState runs the OnGameStateChanged hook before the static OnStateChanged
 * subscribers. CleanUp leaves the room, forgets tracked peers and message subscribers, and moves
 * the state to Aborted.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using GameSparks.RT;
using GameSparks.Core;
using DaldeRio.External;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DaldeRio.Networking
{
    public class NetworkGameHandler : MonoBehaviour, ITransportListener
    {
        // Singleton instance
        public static NetworkGameHandler Instance;

        /// <summary>
        /// Receives every realtime message whose first byte matches none of the codes handled in
        /// OnRealTimeMessageReceived, together with the sender id. CleanUp resets it to null, so
        /// subscribers have to register again for each match.
        /// </summary>
        public static Action<string, NetworkReader> OnMessageReceived;

        /// <summary>
        /// Read only when multiplayerClient first builds the transport; later changes have no
        /// effect because the instance is cached in mpc.
        /// </summary>
        public TransportType transportType;

        /// <summary>
        /// Becomes true only after a successful room connection and false when the room is left.
        /// Incoming realtime messages are dropped while it is false.
        /// </summary>
        [HideInInspector]
        public bool isConnected = false;

        public static Action<GameState> OnStateChanged;

        public static readonly uint MIN_PLAYERS_TO_CHALLENGE = 1;
        public static readonly uint MAX_FRIENDS_TO_CHALLENGE = 4;
        public static readonly uint TWO_PLAYER_MATCH = 1;

        /// <summary>
        /// Verbosity threshold; the hex dump of every received payload needs a value above 9.
        /// </summary>
        public static int debug = 1;

        /// <summary>
        /// IsNetworkGame and CleanUp treat None as no network game; every other value, including
        /// SetupFailed and Aborted, counts as one.
        /// </summary>
        public enum GameState
        {
            None = 0,
            SettingUp,
            LoadingGame,
            Spectator,
            Playing,
            Finished,
            SetupFailed,
            Aborted
        }

        public enum TransportType
        {
            GooglePlayServices = 0,
            UNet = 1,
            GameSparks = 2
        }

        /// <summary>
        /// Backing value for gameState. SwitchGameState writes it directly so that it can run the
        /// OnGameStateChanged hook before notifying subscribers.
        /// </summary>
        private GameState gs;

        /// <summary>
        /// Created only for the GameSparks transport, so it stays null for the other transports.
        /// DeviceID reads from it.
        /// </summary>
        private GameSparksUnity sparks;
        // Game internals
        private const int QuickGameOpponents = 1;
        private const int GameVariant = 0;

        // Memorize connected player's ids
        private List<string> gamePlayers = new List<string>();

        /// <summary>
        /// Registered RPC methods. Each entry's ID is the list count at the time it was added,
        /// giving IDs 0, 1, 2 in registration order. IDs therefore agree between peers only if they
        /// register the same methods in the same order.
        /// </summary>
        [HideInInspector]
        public List<RPCInfo> rpcList = new List<RPCInfo>();

        [Serializable]
        public class RPCInfo
        {
            public int ID;
            public string MethodName;
        }

        /// <summary>
        /// Cached transport. multiplayerClient creates it on demand, but many wrappers below call
        /// mpc directly and so depend on it already existing, as it does after Start.
        /// </summary>
        private ITransport mpc;

        /// <summary>
        /// Minimum opponent count sent with quick games and invitation screens; callers supply only
        /// the maximum.
        /// </summary>
        [SerializeField]
        private uint minOpponents = 1;

        // Unity lifecycle methods
        protected virtual void Awake() {
            // The first handler to wake becomes the singleton; any later one destroys its whole
            // GameObject.
            if (Instance == null) {
                Instance = this;
            } else {
                Destroy(gameObject);
            }
        }

        // Use this for initialization
        protected virtual void Start() {
            // Reading multiplayerClient here builds the transport, and Init then registers this
            // handler as its listener.
            multiplayerClient.Init(this);
        }

        protected void OnPeerConnectedToGame(string peerID)
        {
            // Reached when a peer announces itself with a CONNECTEDTOGAME message. A repeated id
            // is ignored, so each peer is synced at most once per match until CleanUp clears
            // gamePlayers.
            if(gamePlayers.Contains(peerID))
            {
                return;
            }
            // Existing network objects are pushed only when the local game is already under way
            // (Spectator or Playing), and never to the local player.
            if(gameState == GameState.Spectator || gameState == GameState.Playing)
            {
                if(GetSelf().PeerId != peerID)
                {
                    NetworkGameObjects.Instance.SyncGameObjectsToPeer(peerID);
                }
            }

            gamePlayers.Add(peerID);
        }

        protected ITransport multiplayerClient
        {
            get
            {
                // Built once. UNet receives this handler as its listener. GameSparks also attaches
                // a GameSparksUnity component set up from the shared GameSparksSettings.
                // GooglePlayServices and any other value throw ArgumentOutOfRangeException.
                if (mpc == null)
                {
                    switch (transportType)
                    {
                        case TransportType.UNet:
                            mpc = UnityNetworkTransport.Realtime(this);
                            break;
                        case TransportType.GameSparks:
                            mpc = GameSparksNetworkTransport.Realtime();
                            sparks = gameObject.AddComponent<GameSparksUnity>();
                            sparks.settings = GameSparksSettings.Instance;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

                return mpc;
            }
        }

        /// <summary>
        /// Comes from the GameSparksUnity component, which exists only with the GameSparks
        /// transport.
        /// </summary>
        public string DeviceID { get { return sparks.DeviceID; } }

        /// <summary>
        /// Assigning here notifies OnStateChanged subscribers but skips the OnGameStateChanged hook
        /// that SwitchGameState runs.
        /// </summary>
        public GameState gameState
        {
            get { return gs; }
            protected set
            {
                gs = value;
                if (OnStateChanged != null)
                    OnStateChanged(gs);
            }
        }
        /// <summary>
        /// Returns false when no handler exists, otherwise true for any state except None. For
        /// example, it still returns true after CleanUp has moved the state to Aborted.
        /// </summary>
        public static bool IsNetworkGame()
        {
            if (Instance != null)
            {
                return Instance.gameState != GameState.None;
            }

            return false;
        }

        public uint MinOpponentsForMatch
        {
            get { return minOpponents; }
        }

        /// <summary>
        /// Creates game match with given number of opponents.
        /// </summary>
        /// <param name="maxOpponents"></param>
        /// <param name="skillLevel">This is skill level of a player, but will be used for "closest possible player"
        /// functionality </param>
        /// <param name="variant"></param>
        public virtual void CreateQuickGame(uint maxOpponents, uint skillLevel, uint variant = 0)
        {
            // CleanUp first tears down any earlier match, so the new quick game starts without old
            // peers or message subscribers. The state then stays SettingUp until OnRoomConnected
            // reports back.
            CleanUp();
            SwitchGameState(GameState.SettingUp);
            // The transport takes variant before skillLevel, the reverse of this method's
            // parameter order.
            multiplayerClient.CreateQuickGame(minOpponents, maxOpponents, variant, skillLevel);
        }

        public void IssueAChallengeToGivenPlayers(List<string> players)
        {

            // The second argument is fixed at 0. Unlike the other match entry points, this neither
            // calls CleanUp nor changes gameState.
            multiplayerClient.InvitePlayerToPrivateMatch(players, 0);
        }

        public void HasInvitations(Action<bool> callback)
        {
            // Calls mpc directly, so it depends on Start having built the transport.
            mpc.HasInvitations(callback);
        }

        public void CreateWithInvitationScreen(uint maxOpponents)
        {
            CleanUp();
            // Unlike CreateQuickGame, this leaves gameState unchanged, and the variant is fixed at
            // 0.
            multiplayerClient.CreateWithInvitationScreen(minOpponents, maxOpponents, 0);
        }

        public void AcceptFromInbox()
        {
            CleanUp();
            multiplayerClient.AcceptFromInbox();
        }

        public void ChangeDisplayName(string newName)
        {
            multiplayerClient.ChangeDisplayName(newName);
        }

        /// <summary>
        /// Only clears the connection flag and raises the event; gameState and tracked peers remain
        /// until CleanUp.
        /// </summary>
        public virtual void OnLeftRoom()
        {
            isConnected = false;
            NetworkEvents.PlayerLeftTheMatch();
        }

        public virtual void OnParticipantLeft(NetworkPlayer participant)
        {
            Debug.Log("Participant left: " + participant.PeerId + " participant left: " + this.multiplayerClient.GetConnectedParticipants().Count);

            IfLessThanTwoPlayersThenAllHaveLeft();
        }

        public virtual void OnPeersDisconnected(string[] participantIds) {
            IfLessThanTwoPlayersThenAllHaveLeft();
        }


        public virtual void OnPeersConnected(string[] participantIds)
        {
            Debug.Log("Peers connected");
            int i = 0;
            foreach (var id in participantIds)
            {
                Debug.Log("Player: " + i + " is: " + id);
                i++;
            }

            Debug.Log("My ID is: " + GetSelf().PeerId);
        }

        public virtual void OnPeerConnected(string peerID) 
        {
        }

        public virtual void OnPeerDisconnected(string peerID)
        {
        }

        /// <summary>
        /// Both static senders silently drop data while gameState is None, meaning before any match
        /// setup has begun. Both require Instance to exist.
        /// </summary>
        public static void SendMessageToAll(bool isReliable, byte[] data)
        {
            if (Instance.gameState == GameState.None)
                return;

            Instance.multiplayerClient.SendMessageToAll(isReliable, data);
        }

        public static void SendMessageToPeer(int peerID, bool isReliable, byte[] data)
        {
            if (Instance.gameState == GameState.None)
                return;

            Instance.multiplayerClient.SendMessageToPeer(peerID, isReliable, data);
        }

        public virtual void SendMessageToServer(int opCode, bool isReliable, params object[] data)
        {
        }

        public virtual long GetTimeStamp()
        {
            return 0;
        }

        /// <summary>
        /// Dispatches on the first payload byte. RPC calls, object RPCs, transform syncs and the
        /// connected-to-game handshake are handled here and go no further; any other code is passed
        /// to OnMessageReceived. Nothing is processed until a room connection has succeeded.
        /// </summary>
        public virtual void OnRealTimeMessageReceived(bool isReliable, string senderId, NetworkReader data)
        {
            if (!IsConnected)
                return;

            if (debug > 9)
                Debug.Log("Message from:" + senderId + " message: " + BitConverter.ToString(data.Data));

            if (data.Data[0] == MessageConstants.RPCCALL) //RPC
            {
                InvokeRPC(senderId, data);
                return;
            }
            else if (data.Data[0] == MessageConstants.OBJECTRPC) // ObjectRPC
            {
                NetworkGameObjects.ObjectRPC(data);
                return;
            }
            else if (data.Data[0] == MessageConstants.SYNCTRANSFORM) // SyncTransform
            {
                NetworkGameObjects.SyncTransform(data);
                return;
            }
            else if(data.Data[0] == MessageConstants.CONNECTEDTOGAME) // Peer connected to game
            {
                OnPeerConnectedToGame(senderId);
                return;
            }
            else if (OnMessageReceived != null)
                OnMessageReceived(senderId, data);
        }

        public virtual void OnRealTimeMessageReceived(bool isReliable, string senderId, GameSparks.RT.RTPacket data)
        {

        }

        public void OnGlobalChatMessageReceived(string sender, string message)
        {
            NetworkEvents.ReceivedGlobalChatMessage(sender, message);
        }

        public void OnClanChatMessageReceived(string sender, string message)
        {
            NetworkEvents.ReceivedClanChatMessage(sender, message);
        }

        public void SendGlobalChatMessage(string message)
        {
            mpc.SendGlobalChatMessage(message);
        }

        public void SendClanChatMessage(string message)
        {
            mpc.SendClanChatMessage(message);
        }

        public void OnInvitation(string name)
        {
            NetworkEvents.HasInvitation(name);
        }

        public void OnAuthenticated(AuthType type, bool success)
        {
            NetworkEvents.Authenticated(type, success);
        }

        public virtual void OnNetworkAvailable()
        {
            NetworkEvents.NetworkReady();
        }

        public void OnAchievementUnlocked(string achievementId, string title, string message)
        {
            NetworkEvents.AchievementEarned(achievementId, title, message);
        }

        public void AcceptInvitation()
        {
            // The transport receives a fixed string rather than an invitation id.
            multiplayerClient.AcceptInvitation("Not used");
        }

        public virtual void OnRoomConnected(bool success)
        {
            if (success)
            {
                Debug.Log("Room connected!");

                // OnRoomConnectedSuccess runs before isConnected is set. Anything it triggers
                // synchronously still sees the handler as disconnected, so realtime messages
                // arriving during that call are dropped. MatchHasBeenFound is raised only after
                // the flag is set.
                OnRoomConnectedSuccess();
                isConnected = true;
                NetworkEvents.MatchHasBeenFound(GetSelf());
            }
            else
            {
                // Failure only records SetupFailed; CleanUp is not called here.
                SwitchGameState(GameState.SetupFailed);
                Debug.Log("Room connection failed!");
            }
        }

        /// <summary>
        /// When the room is connected, we must start the game (update UI).
        /// NOTE: This can be overriden.
        /// </summary>
        protected virtual void OnRoomConnectedSuccess()
        {
            // By default the local player enters Spectator. In that state, peers that announce
            // themselves already receive object syncs through OnPeerConnectedToGame.
            NetworkEvents.MatchStarted(GetSelf());
            SwitchGameState(GameState.Spectator);
        }

        public virtual void OnRoomSetupProgress(float percent)
        {
            Debug.Log("Room Setup progress: " + percent);
        }

        //
        // Local user leaving the game.
        //
        public virtual void Quit()
        {
            // Leaving locally is the same teardown as CleanUp.
            CleanUp();
        }


        /// <summary>
        /// Cleans up the internal state.
        /// </summary>
        public virtual void CleanUp()
        {
            // Skipped only while the state is None. After one run the state is Aborted, so a
            // second call repeats the whole teardown and state change.
            if (gameState != GameState.None)
            {
                Debug.Log("NetworkGameHandler: CLEAN UP");
                NetworkGameObjects.Cleanup();
                gamePlayers.Clear();
                multiplayerClient.LeaveRoom();
                // Drops every message subscriber, so game code must subscribe to OnMessageReceived
                // again for the next match.
                OnMessageReceived = null;

                SwitchGameState(GameState.Aborted);
            }
        }

        public NetworkPlayer GetSelf()
        {
            return multiplayerClient.GetSelf();
        }

        public int GetSelfIndex()
        {
            // The position comes from the transport's participant list. When the local player is
            // missing, an error is logged and 0 is returned, so callers cannot tell that case
            // apart from being first.
            var idx = multiplayerClient.GetConnectedParticipants().IndexOf(GetSelf());
            if(idx == -1)
            {
                Debug.LogError("Can't find ourself in participants");
                return 0;
            }

            return idx;
        }

        public NetworkPlayer GetPlayer(string participantId)
        {
            return multiplayerClient.GetParticipant(participantId);
        }


        /// <summary>
        /// Only the method name is stored, under the next sequential ID; registering the same
        /// method twice gives it two IDs.
        /// </summary>
        public void RegisterRPCMethod(Type t, MethodInfo method)
        {
            RPCInfo rpcInfo = new RPCInfo();
            rpcInfo.ID = rpcList.Count;
            rpcInfo.MethodName = method.Name;

            rpcList.Add(rpcInfo);
        }


        public delegate void RPCDelegate();

        public virtual void Authorize(bool silent, Action<bool> mAuthCallback, string uid = "", AuthType type = AuthType.Device)
        {
            multiplayerClient.Authorize(silent, mAuthCallback, uid, type);
        }

        /// <summary>
        /// Both static checks read Instance.mpc directly, so they need a handler whose transport
        /// has already been built.
        /// </summary>
        public static bool isReady()
        {
            return Instance.mpc.IsReady();
        }

        public static bool IsAuthorized()
        {
            return Instance.mpc.IsAuthorized();
        }

        public static bool IsConnected
        {
            get
            {
                // Reports false instead of failing when no handler exists.
                if(Instance == null)
                {
                    return false;
                }
                return Instance.isConnected;
            }
        }
        
        public void OnNetworkLogEvent(Action<string> logSubscriber)
        {
            // Adds the subscriber to the transport's log event; nothing in this class removes it.
            multiplayerClient.onLogEvent += logSubscriber;
        }

        public void RequestLastGlobalChatEntries(int entryCount)
        {
            mpc.RequestLastGlobalChatMessages(entryCount);
        }

        public void RequestLastClanChatEntries(int entryCount)
        {
           mpc.RequestLastClanChatMessages(entryCount);
        }

        public void ClanCreate(string name)
        {
           mpc.ClanCreate(name);
        }

        public void ClanDrop()
        {
            mpc.ClanDrop();
        }

        public void ClanJoin(string clanId)
        {
            mpc.ClanJoin(clanId);
        }

        public void ClanLeave()
        {
            mpc.ClanLeave();
        }

        public void ClanApplicationApprove(string applicationId)
        {
            mpc.ClanApplicationApprove(applicationId);
        }

        public void ClanApplicationReject(string applicationId)
        {
            mpc.ClanApplicationReject(applicationId);
        }

        public void ClanSearch(string name)
        {
            mpc.ClanSearch(name);
        }

        public void ClanInfo(string clanId = null)
        {
            mpc.ClanInfo(clanId);
        }

        public void ClanInvite(string inviteeId)
        {
            mpc.ClanInvite(inviteeId);
        }

        public void ClanKickMember(string memberId)
        {
            mpc.ClanKickMember(memberId);
        }

        public void ClanInvitationList(string clanId = null, string inviteeId = null)
        {
            mpc.ClanInvitationList(clanId, inviteeId);
        }

        public void ClanInvitationAccept(string invitationId)
        {
            mpc.ClanInvitationAccept(invitationId);
        }

        public void ClanInvitationDecline(string invitationId)
        {
            mpc.ClanInvitationDecline(invitationId);
        }

        public void ClanBattleInvitationCreate(string inviteeClanId)
        {
            mpc.ClanBattleInvitationCreate(inviteeClanId);
        }

        public void ClanBattleInvitationCancel()
        {
            mpc.ClanBattleInvitationCancel();
        }

        public void ClanBattleInvitationAccept(string invitationId)
        {
            mpc.ClanBattleInvitationAccept(invitationId);
        }

        public void ClanBattleInvitationReject(string invitationId)
        {
            mpc.ClanBattleInvitationReject(invitationId);
        }

        public void ClanBattleInvitationList()
        {
            mpc.ClanBattleInvitationList();
        }

        public void ClanBattleRequestScore()
        {
            multiplayerClient.ClanBattleRequestScore();
        }

        public void ClanBattleJoin(string invitationId)
        {
            mpc.ClanBattleJoin(invitationId);
        }

        public void SearchPlayers(string displayName)
        {
            mpc.SearchPlayers(displayName);
        }

        protected NetworkPlayer GetParticipant(string participantId)
        {
            return multiplayerClient.GetParticipant(participantId);
        }

        protected List<NetworkPlayer> GetPlayers()
        {
            return multiplayerClient.GetConnectedParticipants();
        }

        /// <summary>
        /// Fewer than two connected participants means at most the local player is left. For
        /// example, a two-player match with one departure leaves a count of 1 and raises AllLeft.
        /// </summary>
        private void IfLessThanTwoPlayersThenAllHaveLeft()
        {
            if (multiplayerClient.GetConnectedParticipants().Count < 2)
            {
                NetworkEvents.AllLeft();
            }
        }

        // Game State Handling
        protected void SwitchGameState(GameState newGameState)
        {
            // The hook runs before the static subscribers, so an OnGameStateChanged override
            // reacts to the new state first.
            gs = newGameState;
            OnGameStateChanged(newGameState);
            if (OnStateChanged != null)
                OnStateChanged(newGameState);
        }

        protected virtual void OnGameStateChanged(GameState newGameState) 
        {
            return;
        }

        private void InvokeRPC(string senderID, NetworkReader reader) {
            // The method ID read from the message is matched against the sequential IDs given out
            // by RegisterRPCMethod.
            int methodID = reader.ReadInt();

            RPCInfo rpcObject = rpcList.Find(x => x.ID == methodID);

            switch (rpcObject.MethodName)
            {
                case "RPCTest":
                    break;
                default:
                    break;
            }
        }
}
}
