/*
 * Implements the game's ITransport on top of GameSparks. It authenticates the player, runs
 * matchmaking and real-time sessions, relays global and clan team chat, and sends clan, clan
 * battle and player search requests as logged server events. Init must run first: it stores the
 * listener and subscribes the handlers for availability, match, friend, team chat and script
 * messages. A match goes from a matchmaking request to OnMatchFound, which fills _matchedPlayers
 * by matchmaking id and connects the real-time session; OnReady and OnPlayerConnected then move
 * players into _connectedPlayers by peer id. Results reach the game through the listener or
 * through static NetworkEvents calls.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DaldeRio.Networking;
using UnityEngine.SocialPlatforms;
using GameSparks.Core;
using GameSparks.RT;
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Api.Messages;
using NetworkPlayer = DaldeRio.Networking.NetworkPlayer;

/// <summary>
/// All session state lives in instance fields, and every subscribed handler and response callback
/// below reads and writes the same instance, so one instance serves one player session at a time.
/// </summary>
public class GameSparksNetworkTransport : ITransport
{
   #region VARS AND FIELDS

   /// <summary>
   /// Matchmaking short codes are this prefix followed by the variant number, so variant 3 requests
   /// the short code MATCH_3 in both public and private matches.
   /// </summary>
   public const string MatchMakingRoomPrefix = "MATCH_";
   public const string ChallengeMatchPrefix = "CHALLENGE_";
   /// <summary>
   /// Gates only part of the logging: Log and the success messages of authentication and
   /// participant registration check it, while most Debug.Log calls in this class run regardless.
   /// </summary>
   public bool IsLogDebug = true;

   /// <summary>
   /// Skill sent for private matches both by the inviter in InvitePlayerToPrivateMatch and by the
   /// invitee in AcceptInvitation, so both requests carry the same value.
   /// </summary>
   public const int PrivateMatchSkill = 0;

   /// <summary>
   /// Set by the GameSparksAvailable handler from Init on every availability change, so it can
   /// return to false after being true; Authorize and CreateQuickGame consult it before sending
   /// anything.
   /// </summary>
   bool _gameSparkReady;
   DaldeRio.Networking.ITransportListener _listener;
   /// <summary>
   /// Becomes true only after a successful login or registration response, and is set after
   /// OnAuthenticatedWithGS has already been called; Authorize uses it to skip repeat requests.
   /// </summary>
   bool _isAuthorized;

   /// <summary>
   /// Replaced by a new array, sized to the stream, for each packet that carries a stream in
   /// OnPacketReceived.
   /// </summary>
   byte[] _buffer;
   /// <summary>
   /// Server user id from the last successful authentication; it is used as the private match group
   /// and to recognize the local player among match participants.
   /// </summary>
   string _globalUserId;

   /// <summary>
   /// PlayerPrefs key under which the display name persists across runs; Authorize reads it and
   /// writes it back, and ChangeDisplayName overwrites it after a successful rename.
   /// </summary>
   const string PlayerDisplayNameKey = "GameSparks_PayerDisplayName";
	 /// <summary>
	 /// Keys shared by the JSON friend message built in SendMatchInvitationToFriends and read in
	 /// AcceptInvitation, and also used as event attributes by LeaveRoom; sender and reader must
	 /// use the same names.
	 /// </summary>
	 const string MatchShortCodeKey = "MatchShortCode";
   const string MatchGroupIdKey = "MatchGroupId";
   /// <summary>
   /// Event key of the logged event that LeaveRoom sends to be taken out of the current match.
   /// </summary>
   const string RemovePlayerKey = "REMOVE_PLAYER";
   /// <summary>
   /// Used as the team id when sending and listing global chat, and compared against the team type
   /// of incoming team chat messages.
   /// </summary>
   const string GlobalChatTeamKey = "GLOBAL_CHAT";
   /// <summary>
   /// Clan chat requests address the team by this type rather than by an id.
   /// </summary>
   const string ClanTeamKey = "CLAN";

   /// <summary>
   /// Ext codes of server script messages; OnScriptMessageReceived switches on them to choose the
   /// payload key, the parser and the NetworkEvents call.
   /// </summary>
   const string DroppedClanMessageExtCode = "DroppedClanMessage";
   const string JoinedClanMessageExtCode = "JoinedClanMessage";
   const string LeftClanMessageExtCode = "LeftClanMessage";
   const string InvitedToClanMessageExtCode = "InvitedToClanMessage";
   const string KickedFromClanMessageExtCode = "KickedFromClanMessage";
   const string ClanApplicationCreatedMessageExtCode = "ClanApplicationCreatedMessage";
   const string ClanApplicationRemovedMessageExtCode = "ClanApplicationRemovedMessage";
   const string ClanApplicationApprovedMessageExtCode = "ClanApplicationApprovedMessage";
   const string ClanApplicationRejectedMessageExtCode = "ClanApplicationRejectedMessage";
   const string ClanInvitationDeclinedMessageExtCode = "ClanInvitationDeclinedMessage";
   const string ClanInvitationAcceptedMessageExtCode = "ClanInvitationAcceptedMessage";
   const string ClanBattleInvitationCreatedMessageExtCode = "ClanBattleInvitationCreatedMessage";
   const string ClanBattleInvitationCanceledMessageExtCode = "ClanBattleInvitationCanceledMessage";
   const string ClanBattleInvitationRejectedMessageExtCode = "ClanBattleInvitationRejectedMessage";
   const string ClanBattleInvitationAcceptedMessageExtCode = "ClanBattleInvitationAcceptedMessage";
   const string ClanBattleJoinedMessageExtCode = "ClanBattleJoinedMessage";
   const string ClanBattleReminderMessageExtCode = "ClanBattleReminderMessage";
   const string ClanBattleStartedMessageExtCode = "ClanBattleStartedMessage";
   const string ClanBattleScoreUpdatedMessageExtCode = "ClanBattleScoreUpdatedMessage";
   const string ClanBattleEndedMessageExtCode = "ClanBattleEndedMessage";

   /// <summary>
   /// Event keys of the logged events that the clan methods send through ClanEventCommon.
   /// </summary>
   const string ClanCreateEventKey = "CLAN_CREATE";
   const string ClanDropEventKey = "CLAN_DROP";
   const string ClanJoinEventKey = "CLAN_JOIN";
   const string ClanLeaveEventKey = "CLAN_LEAVE";
   const string ClanApplicationApproveEventKey = "CLAN_APPLICATION_APPROVE";
   const string ClanApplicationRejectEventKey = "CLAN_APPLICATION_REJECT";
   const string ClanSearchEventKey = "CLAN_SEARCH";
   const string ClanInfoEventKey = "CLAN_INFO";
   const string ClanInviteEventKey = "CLAN_INVITE";
   const string ClanKickMemberEventKey = "CLAN_KICK_MEMBER";
   const string ClanInvitationListEventKey = "CLAN_INVITATION_LIST";
   const string ClanInvitationAcceptEventKey = "CLAN_INVITATION_ACCEPT";
   const string ClanInvitationDeclineEventKey = "CLAN_INVITATION_DECLINE";

   /// <summary>
   /// Event keys of clan battle requests; all but the score request go through ClanEventCommon.
   /// </summary>
   const string ClanBattleInvitationCreateEventKey = "CLANBATTLE_INVITATION_CREATE";
   const string ClanBattleInvitationCancelEventKey = "CLANBATTLE_INVITATION_CANCEL";
   const string ClanBattleInvitationAcceptEventKey = "CLANBATTLE_INVITATION_ACCEPT";
   const string ClanBattleInvitationRejectEventKey = "CLANBATTLE_INVITATION_REJECT";
   const string ClanBattleInvitationListEventKey = "CLANBATTLE_INVITATION_LIST";
   const string ClanBattleJoinEventKey = "CLANBATTLE_JOIN";
   const string ClanBattleRequestScoreKey = "GET_CLAN_BATTLE_INFO";

   const string SearchPlayersEventKey = "SEARCH_PLAYERS";

   /// <summary>
   /// One reader is shared by all incoming packets; OnPacketReceived points it at each new buffer
   /// with SetData before handing it to the listener.
   /// </summary>
   readonly NetworkReader _netReader = new NetworkReader();

   /// <summary>
   /// Filled from match found and match updated messages before peers connect; GetParticipant falls
   /// back to it for players whose peer has not connected yet.
   /// </summary>
   readonly Dictionary<string, NetworkPlayer> _matchedPlayers = new Dictionary<string, NetworkPlayer>(); // IdOnMatchMaking / NetworkPlayer
   /// <summary>
   /// Holds only matched players whose peer is connected; OnReady, OnPlayerConnected and
   /// OnPlayerLeft keep it in step with the real-time session.
   /// </summary>
   readonly Dictionary<string, NetworkPlayer> _connectedPlayers = new Dictionary<string, NetworkPlayer>(); // PeerId / NetworkPlayer
   /// <summary>
   /// Local player's entry in the current match, set when a participant's id equals _globalUserId.
   /// </summary>
   NetworkPlayer _selfPlayer;
   /// <summary>
   /// Parsed JSON of the most recent friend message; each new message replaces it, and
   /// AcceptInvitation reads the match short code and group from it.
   /// </summary>
   Dictionary<string, object> _lastFriendMessage;
   /// <summary>
   /// Callback handed to Authorize and invoked from OnAuthenticatedWithGS; each later Authorize
   /// call that reaches the server replaces it.
   /// </summary>
   System.Action<bool> onAuthorizedExternalCallback;

	 /// <summary>
	 /// Short code and group of the match from the latest match found message; LeaveRoom sends them
	 /// as event attributes of the remove request.
	 /// </summary>
	 string _currentMatchShortCode = null;
	 string _currentMatchGroupId = null;

   #endregion //VARS AND FIELDS

   public DaldeRio.Networking.ITransportListener TransportListener
   {
      get
      {
         return _listener;
      }
   }

	public GameSparksNetworkTransport() {
	}

	/// <summary>
	/// Returns a fresh instance without a listener; Init must still be called on it before any
	/// other method.
	/// </summary>
	public static GameSparksNetworkTransport Realtime() {
		return new GameSparksNetworkTransport ();
	}

	#region PUBLIC API

	/// <summary>
	/// Subscribes with +=, so calling Init twice on one instance subscribes every handler twice.
	/// The availability handler uses the listener argument captured here, while the other handlers
	/// read _listener.
	/// </summary>
	public void Init(DaldeRio.Networking.ITransportListener listener)
   {
      _listener = listener;

      // Runs on every availability change; only a true value is reported to the listener, so going
      // offline only updates _gameSparkReady without any notification.
      GS.GameSparksAvailable += (avaliable) =>
      {
         _gameSparkReady = avaliable;

         if (_gameSparkReady)
         {
            listener.OnNetworkAvailable();
         }
      };

      MatchNotFoundMessage.Listener += OnMatchNotFound;
      MatchUpdatedMessage.Listener += OnMatchUpdate;
      MatchFoundMessage.Listener += OnMatchFound;
      FriendMessage.Listener += OnFriendMessageReceived;
      TeamChatMessage.Listener += OnTeamChatMessageReceived;
      ScriptMessage.Listener += OnScriptMessageReceived;
   }

   /// <summary>
   /// Checks run in order: an authorized session answers true at once unless the type is Facebook,
   /// which always sends a request; then nothing happens until GameSparks is available. Past those
   /// checks the display name is resolved and one request is sent for the chosen type.
   /// </summary>
   public void Authorize(bool silent, Action<bool> mAuthCallback, string uid = "", AuthType authType = AuthType.Device)
   {
      if ( _isAuthorized && !authType.Equals( AuthType.Facebook ) ) {
         if (mAuthCallback != null) mAuthCallback(true);
         return;
      }

      // Returns without invoking mAuthCallback, so a caller gets no answer while the platform is
      // unavailable.
      if (!_gameSparkReady)
      {
         Debug.Log("Not available yet");
         return;
      }

      // With no uid the device id is used; on the Register path it becomes both user name and
      // password.
      if (string.IsNullOrEmpty(uid))
      {
         uid = GameSparksUnity.Instance.DeviceID;
      }

      // Stored before the request goes out so the asynchronous response handlers can report back
      // through OnAuthenticatedWithGS.
      this.onAuthorizedExternalCallback = mAuthCallback;

      // The random fallback name falls in 11111..99998, since Random.Next excludes its upper
      // bound; it is generated once and kept as the player's name.
      string displayName = PlayerPrefs.GetString(PlayerDisplayNameKey, "Player#" + new System.Random().Next(11111, 99999));
      // Writing the value back keeps the random name chosen on the first run the same on every
      // later run.
      PlayerPrefs.SetString(PlayerDisplayNameKey, displayName);
      Debug.Log("Authenticating as user [" + displayName + "]");

      switch (authType)
      {
         case AuthType.Device:
            AuthenticateUserViaDevice(displayName);
            break;

         case AuthType.Facebook:
            AuthenticateUserViaFacebook(uid);
            break;

         case AuthType.Register:
            AuthenticateUserViaRegister(displayName, uid);
            break;
      }
   }

   /// <summary>
   /// Requests public matchmaking in the room for variant at the given skill; the match itself
   /// arrives later as a message handled by OnMatchFound or OnMatchNotFound.
   /// </summary>
   public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, uint skillLevel)
   {
      // Returns early only when the platform is not ready and no user id is known at the same
      // time; either condition alone lets the request through.
      if (!_gameSparkReady && string.IsNullOrEmpty(_globalUserId))
      {
         Debug.Log("Not initialized yet");
         return;
      }
         
      var matchmakingRequest = new MatchmakingRequest();
      matchmakingRequest.SetSkill(skillLevel);

      // Real matchmaking
      matchmakingRequest
         .SetMatchShortCode(MatchMakingRoomPrefix + variant);

      // The response only says whether the request was accepted; a found match is delivered
      // separately through OnMatchFound.
      matchmakingRequest.Send((response) =>
      {
         if (response.HasErrors)
            Debug.Log("MatchMaking failed. Reason: " + response.Errors.JSON);
         else
            Debug.Log(	"Waiting for MatchMaking... Skill:  "
				+ skillLevel + " Variant: " + variant);
      });
   }

   /// <summary>
   /// Requests a private match with the fixed private skill and the inviter's user id as match
   /// group; invitees receive that short code and group in a friend message and request the same
   /// pair through AcceptInvitation.
   /// </summary>
   public void InvitePlayerToPrivateMatch(List<string> players, uint variant = 0)
   {
		var matchShortCode = MatchMakingRoomPrefix + variant;
      var matchmakingRequest = new MatchmakingRequest();
      
      matchmakingRequest.SetSkill(PrivateMatchSkill);

      // we create a unique match group and are setting users to that group
      matchmakingRequest.SetMatchShortCode(matchShortCode).SetMatchGroup(_globalUserId);

      matchmakingRequest.Send((response) =>
      {
         if (response.HasErrors)
         {
            Debug.Log("Failed to request match: " + response.JSONString);
         }
         else
         {
            Debug.Log("Private match request: Short code: " + matchShortCode + 							" Group: " + _globalUserId + " Skill: " + PrivateMatchSkill);

				// Sent only after the inviter's own request succeeds, so friends are not invited
				// to a group the inviter failed to request.
				SendMatchInvitationToFriends(players, matchShortCode);
         }
      });
   }

   /// <summary>
   /// Sends over the real-time session with a fixed op code; reliable messages use RELIABLE
   /// delivery and others UNRELIABLE_SEQUENCED, and the one-element target array addresses only
   /// peerId.
   /// </summary>
   public void SendMessageToPeer(int peerId, bool isReliable, byte[] message)
   {
      var opCode = 1;
      var intent = isReliable ? GameSparksRT.DeliveryIntent.RELIABLE : GameSparksRT.DeliveryIntent.UNRELIABLE_SEQUENCED;

      var resp = GameSparksRTUnity.Instance.SendBytes(opCode, intent, new ArraySegment<byte>(message), new int[] { peerId });
      Debug.Log("Send Bytes resp: " + resp);
   }

   /// <summary>
   /// Uses the same op code and delivery choice as SendMessageToPeer, but passes an empty peer list
   /// instead of a single target.
   /// </summary>
   public void SendMessageToAll(bool isReliable, byte[] data)
   {
      var opCode = 1;
      var intent = isReliable ? GameSparksRT.DeliveryIntent.RELIABLE : GameSparksRT.DeliveryIntent.UNRELIABLE_SEQUENCED;

      GameSparksRTUnity.Instance.SendBytes(opCode, intent, new ArraySegment<byte>(data), new int[] { });
   }

   /// <summary>
   /// Asks the server to remove the player from the current match. Local state changes only in the
   /// success callback, which notifies the listener and clears _selfPlayer; _connectedPlayers and
   /// _matchedPlayers stay as they are until the next match found message clears them.
   /// </summary>
   public void LeaveRoom()
   {
		// A missing group id is sent as an empty string rather than null.
		if(string.IsNullOrEmpty(_currentMatchGroupId))
			_currentMatchGroupId = string.Empty;

		new LogEventRequest ()
		.SetEventKey (RemovePlayerKey)
		.SetEventAttribute (MatchGroupIdKey, _currentMatchGroupId)
		.SetEventAttribute(MatchShortCodeKey, _currentMatchShortCode)
		.Send ((response) => {
			if (response.HasErrors) {
				Debug.LogError ("GameSparksNetworkTransport: Failed to request remove from match !" + response.JSONString);
			} else {
				Debug.Log ("Succesfully left room");
				_listener.OnLeftRoom ();
				_selfPlayer = null;
			}
		});
   }

   /// <summary>
   /// Shared sender for clan events: every attribute pair becomes a string event attribute,
   /// successCallback runs on success, and any failure is logged with the event key. With a null
   /// successCallback nothing happens on success.
   /// </summary>
   void ClanEventCommon(string eventKey, Dictionary<string, string> eventAttributes = null, Action<LogEventResponse> successCallback = null) {
      LogEventRequest logEventRequest = new LogEventRequest ();
      logEventRequest.SetEventKey(eventKey);
      if (eventAttributes != null) {
         foreach (KeyValuePair<string, string> pair in eventAttributes) {
            logEventRequest.SetEventAttribute(pair.Key, pair.Value);
         }
      }
      // Two-callback form of Send: the first runs on success and the second on error, so the
      // success handlers passed in do not check HasErrors.
      logEventRequest.Send(successCallback, (response) => {
         Debug.LogErrorFormat("{0} failed: {1}", eventKey, response.JSONString);
      });
   }

   /// <summary>
   /// Reads only id and name; role, members and applications are left null here and are filled only
   /// by ClanInfo.
   /// </summary>
   ClanInfo ParseClan(GSData data) {
      return new ClanInfo {
         clanId = data.GetString("id"),
         clanName = data.GetString("name"),
         role = null,
         members = null,
         applications = null
      };
   }

   /// <summary>
   /// A missing online flag counts as offline.
   /// </summary>
   ClanMember ParseClanMember(GSData data) {
      return new ClanMember {
         id = data.GetString("id"),
         displayName = data.GetString("displayName"),
         online = data.GetBoolean("online") ?? false
      };
   }

   /// <summary>
   /// Builds the nested clan, inviter and invitee from sub-objects of data; a missing declined flag
   /// counts as not declined.
   /// </summary>
   ClanMembershipInvitation ParseClanMembershipInvitation(GSData data) {
      return new ClanMembershipInvitation {
         id = data.GetString("id"),
         declined = data.GetBoolean("declined") ?? false,
         clan = ParseClan(data.GetGSData("clan")),
         inviter = ParseClanMember(data.GetGSData("inviter")),
         invitee = ParseClanMember(data.GetGSData("invitee"))
      };
   }

   ClanMembershipApplication ParseClanMembershipApplication(GSData data) {
      return new ClanMembershipApplication {
         id = data.GetString("id"),
         clan = ParseClan(data.GetGSData("clan")),
         player = ParseClanMember(data.GetGSData("player"))
      };
   }

   /// <summary>
   /// Like ParseClanMember but without reading the online flag.
   /// </summary>
   ClanMember ParsePlayer(GSData data) {
      return new ClanMember {
         id = data.GetString("id"),
         displayName = data.GetString("displayName")
      };
   }

   /// <summary>
   /// Each entry of inviterMembers and inviteeMembers becomes one ClanMember in list order; the
   /// clans come from the inviterClan and inviteeClan sub-objects.
   /// </summary>
   ClanBattleInvitation ParseClanBattleInvitation(GSData data) {
      return new ClanBattleInvitation {
         id = data.GetString("id"),
         inviterClan = ParseClan(data.GetGSData("inviterClan")),
         inviteeClan = ParseClan(data.GetGSData("inviteeClan")),
         inviterMembers = data.GetGSDataList("inviterMembers").Select(member => ParseClanMember(member)).ToList(),
         inviteeMembers = data.GetGSDataList("inviteeMembers").Select(member => ParseClanMember(member)).ToList(),
         secondsLeft = data.GetNumber("secondsLeft")
      };
   }

   /// <summary>
   /// Scores are read with .Value, so a missing score throws; OnScriptMessageReceived logs such an
   /// exception and rethrows it.
   /// </summary>
   ClanBattleScoreUpdate ParseClanBattleScoreUpdates(GSData data) {
      return new ClanBattleScoreUpdate {
         inviterClan = ParseClan(data.GetGSData("inviterClan")),
         inviteeClan = ParseClan(data.GetGSData("inviteeClan")),
         inviterScore = data.GetInt("inviterScore").Value,
         inviteeScore = data.GetInt("inviteeScore").Value
      };
   }

   /// <summary>
   /// On success it raises ClanCreated without any clan details; failures are only logged by
   /// ClanEventCommon.
   /// </summary>
   public void ClanCreate(string name) {
      ClanEventCommon(ClanCreateEventKey, new Dictionary<string, string> {
         {"name", name}
      }, (response) => {
         NetworkEvents.ClanCreated();
      });
   }

   /// <summary>
   /// The event carries no clan id, so the request names no clan.
   /// </summary>
   public void ClanDrop() {
      ClanEventCommon(ClanDropEventKey);
   }

   public void ClanJoin(string clanId) {
      ClanEventCommon(ClanJoinEventKey, new Dictionary<string, string> {
         {"clanId", clanId}
      });
   }

   public void ClanLeave() {
      ClanEventCommon(ClanLeaveEventKey);
   }

   public void ClanApplicationApprove(string applicationId) {
      ClanEventCommon(ClanApplicationApproveEventKey, new Dictionary<string, string> {
         {"applicationId", applicationId}
      });
   }

   public void ClanApplicationReject(string applicationId) {
      ClanEventCommon(ClanApplicationRejectEventKey, new Dictionary<string, string> {
         {"applicationId", applicationId}
      });
   }

   /// <summary>
   /// Each result entry becomes a ClanInfo with only id and name; a missing result list still
   /// raises ClanListReceived, with an empty list.
   /// </summary>
   public void ClanSearch(string name) {
      ClanEventCommon(ClanSearchEventKey, new Dictionary<string, string> {
         {"name", name}
      }, (response) => {
         var clanList = new List<ClanInfo>();
         var list = response.ScriptData.GetGSDataList("result");
         if (list != null) {
            foreach (var data in list) {
               var clan = new ClanInfo();
               clan.clanId = data.GetString("id");
               clan.clanName = data.GetString("name");
               clanList.Add(clan);
            }
         }
         NetworkEvents.ClanListReceived(clanList);
      });
   }

   /// <summary>
   /// A null clanId is sent as an empty string. The clanId in the response decides the outcome:
   /// when missing or empty ClanInfoReceived gets null, otherwise a clan with name, role and any
   /// members and applications.
   /// </summary>
   public void ClanInfo(string clanId = null) {
      ClanEventCommon(ClanInfoEventKey, new Dictionary<string, string> {
         {"clanId", clanId ?? string.Empty}
      }, (response) => {
         ClanInfo clan = null;
         if (!string.IsNullOrEmpty(response.ScriptData.GetString("clanId"))) {
            clan = new ClanInfo();
            clan.clanId = response.ScriptData.GetString("clanId");
            clan.clanName = response.ScriptData.GetString("clanName");
            clan.role = response.ScriptData.GetString("role");

            // Members built here get only id and displayName; the online flag read by
            // ParseClanMember is not read here.
            var members = response.ScriptData.GetGSDataList("members");
            if (members != null) {
               clan.members = new List<ClanMember>();
               foreach (var data in members) {
                  var member = new ClanMember();
                  member.id = data.GetString("id");
                  member.displayName = data.GetString("displayName");
                  clan.members.Add(member);
               }
            }

            // Application entries are flat: applicationId is the application's id, while id and
            // displayName describe the applying player, and clan stays null because it is the clan
            // being described.
            var applications = response.ScriptData.GetGSDataList("applications");
            if (applications != null) {
               clan.applications = new List<ClanMembershipApplication>();
               foreach (var data in applications) {
                  var application = new ClanMembershipApplication();
                  application.id = data.GetString("applicationId");
                  application.clan = null;
                  application.player = new ClanMember();
                  application.player.id = data.GetString("id");
                  application.player.displayName = data.GetString("displayName");
                  clan.applications.Add(application);
               }
            }
         }
         NetworkEvents.ClanInfoReceived(clan);
      });
   }

   public void ClanInvite(string inviteeId) {
      ClanEventCommon(ClanInviteEventKey, new Dictionary<string, string> {
         {"inviteeId", inviteeId}
      });
   }

   public void ClanKickMember(string memberId) {
      ClanEventCommon(ClanKickMemberEventKey, new Dictionary<string, string> {
         {"memberId", memberId}
      });
   }

   /// <summary>
   /// Both filters are optional and null becomes an empty string. Each entry goes through
   /// ParseClanMembershipInvitation, and a missing list raises the event with an empty list.
   /// </summary>
   public void ClanInvitationList(string clanId = null, string inviteeId = null) {
      ClanEventCommon(ClanInvitationListEventKey, new Dictionary<string, string> {
         {"clanId", clanId ?? string.Empty},
         {"inviteeId", inviteeId ?? string.Empty}
      }, (response) => {
         var invitationList = new List<ClanMembershipInvitation>();
         var list = response.ScriptData.GetGSDataList("invitations");
         if (list != null) {
            foreach (var data in list) {
               invitationList.Add(ParseClanMembershipInvitation(data));
            }
         }
         NetworkEvents.ClanInvitationListReceived(invitationList);
      });
   }

   public void ClanInvitationAccept(string invitationId) {
      ClanEventCommon(ClanInvitationAcceptEventKey, new Dictionary<string, string> {
         {"invitationId", invitationId}
      });
   }

   public void ClanInvitationDecline(string invitationId) {
      ClanEventCommon(ClanInvitationDeclineEventKey, new Dictionary<string, string> {
         {"invitationId", invitationId}
      });
   }

   public void ClanBattleInvitationCreate(string inviteeClanId) {
      ClanEventCommon(ClanBattleInvitationCreateEventKey, new Dictionary<string, string> {
         {"inviteeClanId", inviteeClanId}
      });
   }

   public void ClanBattleInvitationCancel() {
      ClanEventCommon(ClanBattleInvitationCancelEventKey);
   }

   public void ClanBattleInvitationAccept(string invitationId) {
      ClanEventCommon(ClanBattleInvitationAcceptEventKey, new Dictionary<string, string> {
         {"invitationId", invitationId}
      });
   }

   public void ClanBattleInvitationReject(string invitationId) {
      ClanEventCommon(ClanBattleInvitationRejectEventKey, new Dictionary<string, string> {
         {"invitationId", invitationId}
      });
   }

   /// <summary>
   /// Sends no attributes; each entry goes through ParseClanBattleInvitation, and a missing list
   /// raises the event with an empty list.
   /// </summary>
   public void ClanBattleInvitationList() {
      ClanEventCommon(ClanBattleInvitationListEventKey, null, (response) => {
         var invitationList = new List<ClanBattleInvitation>();
         var list = response.ScriptData.GetGSDataList("invitations");
         if (list != null) {
            foreach (var data in list) {
               invitationList.Add(ParseClanBattleInvitation(data));
            }
         }
         NetworkEvents.ClanBattleInvitationListReceived(invitationList);
      });
   }

   public void ClanBattleJoin(string invitationId) {
      ClanEventCommon(ClanBattleJoinEventKey, new Dictionary<string, string> {
         {"invitationId", invitationId}
      });
   }

   /// <summary>
   /// Sent directly with its own success and error callbacks. The success path raises
   /// PlayerListReceived only when totalCount is at least returnedCount and returnedCount equals
   /// the number of parsed players; otherwise it logs and raises nothing.
   /// </summary>
   public void SearchPlayers(string displayName) {
      new LogEventRequest ()
      .SetEventKey(SearchPlayersEventKey)
      .SetEventAttribute("displayName", displayName)
      .Send((successResponse) => {
         // Success
         var result = new SearchPlayersResult();
         // Missing counts read as 0, so a response with no counts and no players passes both
         // checks and yields an empty result.
         result.totalCount = successResponse.ScriptData.GetInt("totalCount") ?? 0;
         result.returnedCount = successResponse.ScriptData.GetInt("returnedCount") ?? 0;
         result.players = new List<SearchPlayersItem>();
         var playersResult = successResponse.ScriptData.GetGSDataList("players");
         if (playersResult != null) {
            foreach (var entry in playersResult) {
               var player = new SearchPlayersItem();
               player.playerId = entry.GetString("playerId");
               player.displayName = entry.GetString("displayName");
               player.isOnline = entry.GetBoolean("isOnline") ?? false;
               result.players.Add(player);
            }
         }

         // For example totalCount 50, returnedCount 10 and 10 parsed players passes; returnedCount
         // 10 with 9 parsed players is logged and no event is raised.
         var error = false;
         if (result.totalCount < result.returnedCount) {
            Debug.LogErrorFormat("GameSparksNetworkTransport.SearchPlayers() - totalCount ({0}) may not be smaller than returnedCount ({1})", result.totalCount, result.returnedCount);
            error = true;
         }
         if (result.returnedCount != result.players.Count) {
            Debug.LogErrorFormat("GameSparksNetworkTransport.SearchPlayers() - returnedCount ({0}) may not be different than players.Count ({1})", result.returnedCount, result.players.Count);
            error = true;
         }
         if (!error) {
            NetworkEvents.PlayerListReceived(result);
         }
      }, (errorResponse) => {
         // Failure
         Debug.LogErrorFormat("GameSparksNetworkTransport.SearchPlayers() failed: {0}", errorResponse.JSONString);
      });
   }

   /// <summary>
   /// Uses the single-callback Send, so errors are checked through HasErrors inside the same
   /// callback.
   /// </summary>
   public void ClanBattleRequestScore() {
      new LogEventRequest()
      .SetEventKey(ClanBattleRequestScoreKey)
      .Send((response) => {
         if (response.HasErrors) {
            Debug.LogErrorFormat("GameSparksNetworkTransport.RequestClanBattleMatchInfo() failed: {0}", response.JSONString);
         }
         // Result is coming as a message from the server
      });
   }

   public bool IsReady()
   {
      return _gameSparkReady;
   }

   public NetworkPlayer GetSelf()
   {
      return _selfPlayer;
   }

   /// <summary>
   /// Looks up connected players by peer id first; if absent it logs an error and scans matched
   /// players for the same peer id, returning that not yet connected player, and returns null when
   /// neither holds it.
   /// </summary>
   public NetworkPlayer GetParticipant(string participantId)
   {
      if (_connectedPlayers.ContainsKey(participantId))
      {
         return _connectedPlayers[participantId];
      }
      else
      {
         Debug.LogError("Participant with PeerId [" + participantId + "] not found");

         foreach (var player in _matchedPlayers.Values)
         {
            if (player.PeerId == participantId)
            {
               Debug.LogError("Participant found, but not connected yet");
               return player;
            }
         }
      }
      return null;
   }

   /// <summary>
   /// Returns a new list each call, so callers can change it without touching _connectedPlayers.
   /// </summary>
   public List<NetworkPlayer> GetConnectedParticipants()
   {
      return new List<NetworkPlayer>(_connectedPlayers.Values);
   }

   /// <summary>
   /// Returns the keys of _connectedPlayers, which are peer ids.
   /// </summary>
   public List<string> GetConnectedParticipantGlobalIds()
   {
      return new List<string>(_connectedPlayers.Keys);
   }

   public List<string> GetConnectedOpponentGlobalIds()
   {
      var ids = GetConnectedParticipantGlobalIds();

      // Keys of _connectedPlayers are peer ids, so opponents are taken from the connected
      // players other than the local player and returned by their GlobalUserId.
      return _connectedPlayers.Values.Where(player => player != _selfPlayer).Select(player => player.GlobalUserId).ToList();
   }

   /// <summary>
   /// Optional hook; Log passes every prefixed message to it whether or not IsLogDebug is set.
   /// </summary>
   public System.Action<string> onLogEvent { get; set; }

   public bool IsAuthorized()
   {
      return _isAuthorized;
   }

   /// <summary>
   /// Targets the global chat team by id; only failures are handled here, and incoming messages
   /// arrive through OnTeamChatMessageReceived.
   /// </summary>
   public void SendGlobalChatMessage (string message) {
      new SendTeamChatMessageRequest()
      .SetTeamId(GlobalChatTeamKey)
      .SetMessage(message)
      .Send((response) => {
         if(response.HasErrors) {
            Debug.LogError ("GameSparksNetworkTransport: Failed to deliver chat message ! " + response.JSONString);
         }
      });
   }

   public void SendClanChatMessage(string message) {
      new SendTeamChatMessageRequest()
      .SetTeamType(ClanTeamKey)
      .SetMessage(message)
      .Send((response) => {
         if(response.HasErrors) {
            Debug.LogError ("GameSparksNetworkTransport: Failed to deliver chat message ! " + response.JSONString);
         }
      });
   }

   /// <summary>
   /// Reverses the order of the returned messages and passes them to the listener one at a time, so
   /// the listener gets them in the reverse of the response's order.
   /// </summary>
   public void RequestLastGlobalChatMessages (int entryCount) {
      new ListTeamChatRequest ()
      .SetEntryCount (entryCount)
      .SetTeamId (GlobalChatTeamKey)
      .Send ((response) => {
         if(response.HasErrors) {
            Debug.LogError ("GameSparksTransport: Error while requesting global chat entries! " + response.JSONString);
         } else {
            var messages = response.Messages.Reverse();
            foreach(var message in messages) {
               _listener.OnGlobalChatMessageReceived(message.Who, message.Message);
            }
         }
      });
   }

   /// <summary>
   /// Same as RequestLastGlobalChatMessages but selects the team by the clan type and reports to
   /// the clan chat callback.
   /// </summary>
   public void RequestLastClanChatMessages(int entryCount) {
      new ListTeamChatRequest ()
      .SetEntryCount (entryCount)
      .SetTeamType (ClanTeamKey)
      .Send ((response) => {
         if(response.HasErrors) {
            Debug.LogError ("GameSparksTransport: Error while requesting clan chat entries! " + response.JSONString);
         } else {
            var messages = response.Messages.Reverse();
            foreach(var message in messages) {
               _listener.OnClanChatMessageReceived(message.Who, message.Message);
            }
         }
      });
   }

   /// <summary>
   /// Renames on the server first; the local social user and the stored PlayerPrefs name change
   /// only when the response succeeds and Social.localUser is a GameSparksLocalUser.
   /// </summary>
   public void ChangeDisplayName (string newName) {
      new ChangeUserDetailsRequest ()
      .SetDisplayName (newName)
      .Send ((response) => {
         if(response.HasErrors) {
            Debug.LogError("GameSparksNetworkTransport: Error setting display name: " + response.Errors.JSON);
         } else {
			GameSparksLocalUser gsUser = (Social.localUser as GameSparksLocalUser);
			if(gsUser != null) {
				gsUser.ChangeUsername(newName);
				PlayerPrefs.SetString(PlayerDisplayNameKey, newName);
            	Log ("Setting display name to: " + newName);
			} else {
				Debug.LogError("GameSparksTransport: Error wrong Social platform in use, it needs to be GameSparksSocialPlatform !");
			}
         }
      });
    }


    /// <summary>
    /// Adds a fixed prefix; IsLogDebug controls only the console output, not the onLogEvent hook.
    /// </summary>
    public void Log(string msg) {
      msg = "Network GameSparks: " + msg;
      if(IsLogDebug) {
         Debug.Log(msg);
      }

      if (onLogEvent != null)
      {
         onLogEvent(msg);
      }
   }

   public void CreateWithInvitationScreen(uint minOpponents, uint maxOppponents, uint variant)
   {
      throw new NotSupportedException();
   }

   public void AcceptFromInbox()
   {
      throw new NotSupportedException();
   }

   /// <summary>
   /// Joins the private match described by the last friend message with the same skill the inviter
   /// used; it requires OnFriendMessageReceived to have stored a message holding both keys.
   /// </summary>
   public void AcceptInvitation(string invitationId)
   {
      new MatchmakingRequest()
         .SetSkill(PrivateMatchSkill)
         .SetMatchShortCode(_lastFriendMessage[MatchShortCodeKey].ToString())
         .SetMatchGroup(_lastFriendMessage[MatchGroupIdKey].ToString()).Send((response) =>
         {
            if (response.HasErrors)
            {
               Debug.Log("Failed to request match: " + response.JSONString);
            }
            else
            {
               Debug.Log("Successfully accepted invitation: " +
				" Short code: " + _lastFriendMessage[MatchShortCodeKey] +
				" Group: " + _lastFriendMessage[MatchGroupIdKey] +
				" Skill: " + PrivateMatchSkill);
            }
         });
   }

   public void HasInvitations(Action<bool> callback)
   {
      throw new NotSupportedException();
   }

   /// <summary>
   /// Stores the parsed JSON before notifying the listener, so a listener that accepts at once
   /// reads this message's short code and group.
   /// </summary>
   private void OnFriendMessageReceived(FriendMessage msg)
   {
      Debug.Log("Friend message received from: " + msg.Who);
      _lastFriendMessage = (Dictionary<string, object>)GSJson.From(msg.Message);
      _listener.OnInvitation(msg.Who);
   }

   /// <summary>
   /// Routes by team type to the global or clan chat callback; any other type is only logged.
   /// </summary>
   private void OnTeamChatMessageReceived(TeamChatMessage message) {
      switch(message.TeamType) {
      case GlobalChatTeamKey:
         _listener.OnGlobalChatMessageReceived(message.Who, message.Message);
         break;
      case ClanTeamKey:
         _listener.OnClanChatMessageReceived(message.Who, message.Message);
         break;
      default:
         Debug.LogFormat("GameSparksNetworkTransport.OnTeamChatMessageReceived() - {0}", message.JSONString);
         break;
      }
   }

   /// <summary>
   /// Each ext code selects one sub-object of Data, its parser and the matching NetworkEvents call,
   /// and unknown codes are only logged. An exception from parsing or from an event handler is
   /// logged and then rethrown to the caller of this listener.
   /// </summary>
   private void OnScriptMessageReceived(ScriptMessage message) {
      try {
         switch(message.ExtCode) {
         case DroppedClanMessageExtCode:
            NetworkEvents.DroppedClan();
            break;
         case JoinedClanMessageExtCode:
            NetworkEvents.JoinedClan(ParsePlayer(message.Data.GetGSData("player")));
            break;
         case LeftClanMessageExtCode:
            NetworkEvents.LeftClan(ParsePlayer(message.Data.GetGSData("player")));
            break;
         case KickedFromClanMessageExtCode:
            NetworkEvents.KickedFromClan(ParsePlayer(message.Data.GetGSData("player")));
            break;
         case InvitedToClanMessageExtCode:
            NetworkEvents.ClanInvitationReceived(ParseClanMembershipInvitation(message.Data.GetGSData("invitation")));
            break;
         case ClanApplicationCreatedMessageExtCode:
            NetworkEvents.ClanApplicationCreated(ParseClanMembershipApplication(message.Data.GetGSData("application")));
            break;
         case ClanApplicationRemovedMessageExtCode:
            NetworkEvents.ClanApplicationRemoved(ParseClanMembershipApplication(message.Data.GetGSData("application")));
            break;
         case ClanApplicationApprovedMessageExtCode:
            NetworkEvents.ClanApplicationApproved(ParseClanMembershipApplication(message.Data.GetGSData("application")));
            break;
         case ClanApplicationRejectedMessageExtCode:
            NetworkEvents.ClanApplicationRejected(ParseClanMembershipApplication(message.Data.GetGSData("application")));
            break;
         case ClanInvitationDeclinedMessageExtCode:
            NetworkEvents.ClanInvitationDeclined(ParseClanMembershipInvitation(message.Data.GetGSData("invitation")));
            break;
         case ClanInvitationAcceptedMessageExtCode:
            NetworkEvents.ClanInvitationAccepted(ParseClanMembershipInvitation(message.Data.GetGSData("invitation")));
            break;
         case ClanBattleInvitationCreatedMessageExtCode:
            NetworkEvents.ClanBattleInvitationCreated(ParseClanBattleInvitation(message.Data.GetGSData("invitation")));
            break;
         case ClanBattleInvitationCanceledMessageExtCode:
            NetworkEvents.ClanBattleInvitationCanceled(ParseClanBattleInvitation(message.Data.GetGSData("invitation")));
            break;
         case ClanBattleInvitationRejectedMessageExtCode:
            NetworkEvents.ClanBattleInvitationRejected(ParseClanBattleInvitation(message.Data.GetGSData("invitation")));
            break;
         case ClanBattleInvitationAcceptedMessageExtCode:
            NetworkEvents.ClanBattleInvitationAccepted(ParseClanBattleInvitation(message.Data.GetGSData("invitation")));
            break;
         case ClanBattleJoinedMessageExtCode:
            NetworkEvents.ClanBattleJoined(ParseClanBattleInvitation(message.Data.GetGSData("invitation")));
            break;
         case ClanBattleReminderMessageExtCode:
            NetworkEvents.ClanBattleReminder(ParseClanBattleInvitation(message.Data.GetGSData("invitation")));
            break;
         case ClanBattleStartedMessageExtCode:
            NetworkEvents.ClanBattleStarted(ParseClanBattleInvitation(message.Data.GetGSData("invitation")));
            break;
         case ClanBattleScoreUpdatedMessageExtCode:
            NetworkEvents.ClanBattleScoreChanged(ParseClanBattleScoreUpdates(message.Data.GetGSData("clanBattleScore")));
            break;
         case ClanBattleEndedMessageExtCode:
            NetworkEvents.ClanBattleEnded(message.Data.GetBoolean("hasWonClanBattle").Value);
            break;
         default:
            Debug.LogFormat("GameSparksNetworkTransport.OnScriptMessageReceived() - {0}", message.JSONString);
            break;
         }
      } catch(System.Exception exc) {
         Debug.LogError(exc);
         throw;
      }
   }

   /// <summary>
   /// The message body is JSON holding the match short code and the inviter's user id as group, the
   /// pair AcceptInvitation reads back.
   /// </summary>
   private void SendMatchInvitationToFriends(List<string> friendIds, string matchShortCode)
   {
      var friendMessage = new Dictionary<string, string>();
      friendMessage.Add(MatchShortCodeKey, matchShortCode);
      friendMessage.Add(MatchGroupIdKey, _globalUserId);

      new SendFriendMessageRequest()
         .SetFriendIds(friendIds)
         .SetMessage(GSJson.To(friendMessage))
         .Send((response) =>
         {
            if (response.HasErrors)
            {
               Debug.Log("Failed to send friend message: " + response.JSONString);
            }
            else
            {
               Debug.Log("Friend message successfully sent: " + response.JSONString);
            }
         });
   }

   /// <summary>
   /// Uses the device id as both user name and password. A failed login that is not a timeout is
   /// followed by a registration attempt with the same credentials and the display name.
   /// </summary>
   private void AuthenticateUserViaRegister(string displayName, string deviceId)
   {
      var authReq = new AuthenticationRequest();
      authReq
			.SetPassword( deviceId );
		
      authReq
			.SetUserName( deviceId );
      
      authReq.Send((response) => {
         if (response.HasErrors)
         {
            Debug.Log("Failed to Authenticate with AuthenticationRequest. Reason: " + response.Errors.JSON + " Attempting Registration");
			// A timeout reports failure at once without trying to register.
			if (response.Errors.ContainsKey("timeout"))
			{
				Debug.Log("TIME OUT");
				OnAuthenticatedWithGS(false, string.Empty, string.Empty, AuthType.Register);
				return;
			}

            new RegistrationRequest ()
				.SetDisplayName( displayName )
				.SetPassword( deviceId )	
				.SetUserName( deviceId )
				.Send( (resp) => {
               if (resp.HasErrors)
               {
                  Debug.Log("failed to Register with RegistrationRequest. Reason: " + resp.Errors.JSON);
                  OnAuthenticatedWithGS(false, response.UserId, response.DisplayName, AuthType.Register);
               }
               else
               {
                  _globalUserId = resp.UserId;

                  if(IsLogDebug) {
                     Debug.Log("Registration Successful. UserId: [" + _globalUserId + "]");
                  }

                  OnAuthenticatedWithGS(true, resp.UserId, resp.DisplayName, AuthType.Register);
                  // Set after OnAuthenticatedWithGS returns, so it is still false while that call
                  // runs; the same order holds on every authentication path.
                  _isAuthorized = true;
               }
            });
         }
         else
         {
            _globalUserId = response.UserId;

            if(IsLogDebug) {
               Debug.LogFormat("Authentication Successful. UserId: [{0}], displayName: [{1}]", _globalUserId, response.DisplayName);
            }

            OnAuthenticatedWithGS(true, response.UserId, response.DisplayName, AuthType.Register);
            _isAuthorized = true;
         }
      });
   }

   /// <summary>
   /// Sends the stored display name in a device authentication request and reports the outcome
   /// through OnAuthenticatedWithGS.
   /// </summary>
   private void AuthenticateUserViaDevice(string displayName)
   {
      var authReq = new DeviceAuthenticationRequest();
      authReq
			.SetDisplayName( displayName );
      
      authReq.Send((response) =>
      {
         if (response.HasErrors)
         {
            Debug.Log("Failed to Authorize with DeviceAuthenticationRequest. Reason: " + response.Errors.JSON);
            OnAuthenticatedWithGS(false, response.UserId, response.DisplayName, AuthType.Device);
         }
         else
         {
            _globalUserId = response.UserId;
            if(IsLogDebug) {
               Debug.Log("Authorization successful. UserId: [" + _globalUserId + "]");
            }
            
            OnAuthenticatedWithGS(true, response.UserId, response.DisplayName, AuthType.Device);
            _isAuthorized = true;
         }
      });
   }

   /// <summary>
   /// Connects with the access token, syncing the display name from the account, linking to the
   /// current player and switching to an existing player when possible.
   /// </summary>
   private void AuthenticateUserViaFacebook(string facebookAccessToken)
   {
      var authReq = new FacebookConnectRequest();

      authReq.SetAccessToken(facebookAccessToken).SetSyncDisplayName(true).SetDoNotLinkToCurrentPlayer(false).SetSwitchIfPossible(true);
      authReq.Send((response) =>
      {
         if (response.HasErrors)
         {
            Debug.LogError("GameSparksNetworkTransport: Failed to Authorize with FacebookConnectRequest. Reason: " + response.Errors.JSON);
            OnAuthenticatedWithGS(false, response.UserId, response.DisplayName, AuthType.Facebook);
         }
         else
         {
            _globalUserId = response.UserId;
            if(IsLogDebug) {
               Log ("Authorization successful. UserId: [" + _globalUserId + "]");
            }
            OnAuthenticatedWithGS(true, response.UserId, response.DisplayName, AuthType.Facebook);
            _isAuthorized = true;
         }
      });
   }

   /// <summary>
   /// On success it installs a new GameSparks social platform provider and authenticates a local
   /// user built from _globalUserId and the response's id and name; only when that finishes do the
   /// external callback and the listener hear the outcome. On failure only the external callback is
   /// invoked and the listener hears nothing.
   /// </summary>
   private void OnAuthenticatedWithGS(bool isSuccessful, string userId, string displayName, AuthType authType)
   {
      if (isSuccessful)
      {
         Social.Active = new GameSparksSocialPlatformProvider(this);

         Social.Active.Authenticate(new GameSparksLocalUser(_globalUserId, userId, displayName, false, UserState.Online), 
                                    isSocialAuthenticated =>
                                    {
                                       if (onAuthorizedExternalCallback != null)
                                       {
                                          onAuthorizedExternalCallback(isSocialAuthenticated);
                                       }

                                       _listener.OnAuthenticated(authType, true);
         });
      }
      else
      {
         if (onAuthorizedExternalCallback != null)
         {
            onAuthorizedExternalCallback(false);
         }
      }
   }

   /// <summary>
   /// Reports a failed room connection to the listener; the stored match state is left unchanged.
   /// </summary>
   private void OnMatchNotFound(MatchNotFoundMessage message)
   {
      Debug.Log("MatchNotFoundMessage: " + message.JSONString);
      _listener.OnRoomConnected(false);
   }

   /// <summary>
   /// Adds newly listed participants and drops removed ids from _matchedPlayers; connected players
   /// are only removed by OnPlayerLeft.
   /// </summary>
   private void OnMatchUpdate(MatchUpdatedMessage message)
   {
      Debug.Log("Match Updated: " + message.JSONString);
      UpdateMatchedParticipants(message.RemovedPlayers,message.Participants);
   }

   /// <summary>
   /// Order matters: both maps are cleared, callbacks are configured and participants registered
   /// before Connect is called, so OnReady and OnPlayerConnected find the players in
   /// _matchedPlayers. The short code and group are saved for LeaveRoom.
   /// </summary>
   private void OnMatchFound(MatchFoundMessage message)
   {      
      Debug.Log("Match Found, configure callbacks: " + message.JSONString);
      _connectedPlayers.Clear();
      _matchedPlayers.Clear();

      GameSparksRTUnity.Instance.Configure(message, OnPlayerConnected,
                                           OnPlayerLeft, OnReady, OnPacketReceived);

      Debug.Log("Adding Participants: " + message.Participants.Count());
      SetMatchedParticipants(message.Participants);

      Debug.Log("Connecting to the room");

		GameSparksRTUnity.Instance.Connect();

      _currentMatchShortCode = message.MatchShortCode;
      _currentMatchGroupId = message.MatchGroup;
   }

   /// <summary>
   /// A participant id already present is skipped, so repeated entries keep the first player
   /// object. Peer ids are stored as strings to match the keys of _connectedPlayers.
   /// </summary>
   private void SetMatchedParticipants(GSEnumerable<MatchFoundMessage._Participant> participants)
   {
      foreach (var participant in participants)
      {
         if (!_matchedPlayers.ContainsKey(participant.Id))
         {
            var networkPlayer = new GameSparksNetworkPlayer(participant.Id,
                                                            participant.PeerId.ToString(),
                                                            _globalUserId == participant.Id,
                                                            participant.ScriptData,
                                                            participant.DisplayName);

            _matchedPlayers.Add(participant.Id, networkPlayer);
            // The entry for the local id becomes _selfPlayer, replacing any player kept from an
            // earlier match; it stays set until LeaveRoom clears it on success.
            if (_globalUserId == participant.Id)
            {
               _selfPlayer = networkPlayer;
            }
            if(IsLogDebug) {
               Debug.Log("Added MatchMaking Participant: [" + networkPlayer.Print() + "]");
            }
         }
      }
   }


   /// <summary>
   /// Adds participants the same way SetMatchedParticipants does, then removes the listed ids.
   /// Removal touches only _matchedPlayers, so a removed player stays in _connectedPlayers until
   /// OnPlayerLeft runs.
   /// </summary>
   private void UpdateMatchedParticipants(List<string> removedPlayer ,GSEnumerable<MatchUpdatedMessage._Participant> participants)
   {
      foreach (var participant in participants)
      {
         if (!_matchedPlayers.ContainsKey(participant.Id))
         {
            var networkPlayer = new GameSparksNetworkPlayer(participant.Id,
                                                            participant.PeerId.ToString(),
                                                            _globalUserId == participant.Id,
                                                            participant.ScriptData,
                                                            participant.DisplayName);

            Debug.Log("Player script data: " + participant.ScriptData);

            _matchedPlayers.Add(participant.Id, networkPlayer);
            if (_globalUserId == participant.Id)
            {
               _selfPlayer = networkPlayer;
            }

            if (IsLogDebug)
            {
               Debug.Log("Added MatchMaking Participant: [" + networkPlayer.Print() + "]");
            }
         }
      }

      if (removedPlayer != null) {
         foreach (var playerId in removedPlayer) {
            // Null or empty ids are logged and skipped; ids not in the map are ignored.
            if (!string.IsNullOrEmpty(playerId))
            {
               if (_matchedPlayers.ContainsKey(playerId))
               {
                  _matchedPlayers.Remove(playerId);
               }
            }
            else
            {
               Debug.Log("GameSparksNetworkTransport: Removed player id is null !");
            }
         }
      } else {
         Debug.Log ("GameSparksNetworkTransport: Removed players list == null");
      }
   }

   /// <summary>
   /// Requires _selfPlayer to have been set from the participant list. The local player is added
   /// under its own peer id first, then OnPlayerConnected runs for every active peer and skips any
   /// id already present, so the local peer is never added twice.
   /// </summary>
   private void OnReady(bool onReady)
   {
      Debug.Log("I'm Ready and Connected: " + onReady);
      _connectedPlayers.Add(_selfPlayer.PeerId, _selfPlayer);


		Debug.Log ("All connected peers: " + GameSparksRTUnity.Instance.ActivePeers.Count);

		foreach (var peerId in GameSparksRTUnity.Instance.ActivePeers) {
			OnPlayerConnected (peerId);
		}

      _listener.OnRoomConnected(true);
   }

   /// <summary>
   /// The matched entry is removed by the player's GlobalUserId. The listener is notified even for
   /// a peer that was never in _connectedPlayers, and the deprecated call gets the peer ids that
   /// remain connected.
   /// </summary>
   private void OnPlayerLeft(int peerId)
   {
      Debug.Log("Player Disconnected: [" + peerId + "]");
      var strPeerId = peerId.ToString();
      if (_connectedPlayers.ContainsKey(strPeerId))
      {
         if (_matchedPlayers.ContainsKey(_connectedPlayers[strPeerId].GlobalUserId))
         {
            _matchedPlayers.Remove(_connectedPlayers[strPeerId].GlobalUserId);
         }

         Debug.Log("Player: [" + _connectedPlayers[strPeerId].Print() + "] has left the room");
         _connectedPlayers.Remove(strPeerId);
      }

      _listener.OnPeerDisconnected(strPeerId);
      _listener.OnPeersDisconnected(new List<string>(_connectedPlayers.Keys).ToArray()); // Deprecated, use OnPeerDisconnected
   }

   /// <summary>
   /// A peer already connected returns without notifying. A peer with no matched player is not
   /// added to _connectedPlayers, yet the listener still gets OnPeerConnected for it.
   /// </summary>
   private void OnPlayerConnected(int peerId)
   {
      var strPeerId = peerId.ToString();

      if (_connectedPlayers.ContainsKey(strPeerId))
      {
         return;
      }

      Debug.Log("Player Connected: [" + peerId + "]");

      foreach (var networkPlayer in _matchedPlayers.Values)
      {
         if (networkPlayer.PeerId.Equals(strPeerId))
         {
            _connectedPlayers.Add(strPeerId, networkPlayer);
            Debug.Log("Player: [" + networkPlayer.Print() + "] connected to the room");
            break;
         }
      }

      _listener.OnPeerConnected(strPeerId);
      _listener.OnPeersConnected(new List<string>(_connectedPlayers.Keys).ToArray()); // Deprecated, use OnPeerConnected
   }

   /// <summary>
   /// A packet without a stream is passed to the listener as is; otherwise the stream is copied
   /// into a new buffer and the shared reader is pointed at it from offset 0. Both paths pass true
   /// and the sender's peer id as a string.
   /// </summary>
   private void OnPacketReceived(RTPacket packet)
   {
      if (packet.Stream == null)
      {
         _listener.OnRealTimeMessageReceived(true, packet.Sender.ToString(), packet);
      }
      else
      {
         _buffer = new byte[packet.Stream.Length];
         packet.Stream.Read(_buffer, 0, (int)packet.Stream.Length);

         _listener.OnRealTimeMessageReceived(true, packet.Sender.ToString(), _netReader.SetData(_buffer, 0));
      }
   }

   #endregion //PUBLIC API

}
