/*
 * Implements ITransport with no service behind it: room requests fail, sign-in is refused, queries
 * return nothing, and sends and LeaveRoom do nothing. Room failures reach the listener as
 * OnRoomConnected(false), and a refused sign-in reaches both the caller's callback and the
 * listener's OnAuthenticated. Chat, clan and player-search calls only write a log line. Every log
 * line gets the same prefix and goes to Debug.Log and to onLogEvent when it is set. The listener
 * comes from Realtime or Init, and whichever runs last wins.
 */
using System;
using System.Collections.Generic;
using DaldeRio.Networking;
using UnityEngine;

namespace DaldeRio.External
{
    /// <summary>
    /// The UNet transport (NetworkGameHandler.TransportType.UNet). Unity's relay and matchmaking
    /// service is not reachable from this build, so it answers as an offline service does: no
    /// room can be set up, sign-in is refused, and there is no one to send to. The game-service
    /// features (chat, clans, player search) exist only on the GameSparks transport.
    /// </summary>
    public class UnityNetworkTransport : ITransport
    {
        /// <summary>
        /// Set by Realtime or Init. While it is null, failures reach only the log and any callback
        /// passed in.
        /// </summary>
        ITransportListener listener;

        /// <summary>
        /// Sets the listener at construction, so a transport made here reports room failures
        /// without a separate Init call.
        /// </summary>
        public static UnityNetworkTransport Realtime(ITransportListener listener)
        {
            UnityNetworkTransport transport = new UnityNetworkTransport();
            transport.listener = listener;
            return transport;
        }

        public Action<string> onLogEvent { get; set; }

        public void Init(ITransportListener listener)
        {
            this.listener = listener;
        }

        /// <summary>
        /// IsReady and IsAuthorized are fixed at false, and no call in this class changes them.
        /// </summary>
        public bool IsReady() { return false; }
        public bool IsAuthorized() { return false; }
        public NetworkPlayer GetSelf() { return null; }
        public NetworkPlayer GetParticipant(string participantId) { return null; }
        /// <summary>
        /// Returns a new empty list on each call, so a caller that adds to it does not affect later
        /// results.
        /// </summary>
        public List<NetworkPlayer> GetConnectedParticipants() { return new List<NetworkPlayer>(); }

        /// <summary>
        /// Each room call fails at once, within the call: the log line and
        /// listener.OnRoomConnected(false) both happen before the method returns.
        /// </summary>
        public void CreateWithInvitationScreen(uint minOpponents, uint maxOppponents, uint variant) { FailRoom("CreateWithInvitationScreen"); }
        public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, uint skillLevel) { FailRoom("CreateQuickGame"); }
        public void InvitePlayerToPrivateMatch(List<string> players, uint variant = 0) { FailRoom("InvitePlayerToPrivateMatch"); }
        public void AcceptFromInbox() { FailRoom("AcceptFromInbox"); }
        public void AcceptInvitation(string invitationId) { FailRoom("AcceptInvitation"); }

        /// <summary>Not in a room, so there is no peer and nothing to leave.</summary>
        public void SendMessageToAll(bool isReliable, byte[] data) { }
        public void SendMessageToPeer(int peerId, bool isReliable, byte[] data) { }
        public void LeaveRoom() { }

        /// <summary>
        /// Runs in this order: log, then the callback with false, then the listener with the
        /// requested authType. A null callback or listener is skipped. The silent and uid arguments
        /// have no effect.
        /// </summary>
        public void Authorize(bool silent, Action<bool> mAuthCallback, string uid = "", AuthType authType = AuthType.Device)
        {
            Log("Authorize refused");
            if (mAuthCallback != null)
                mAuthCallback(false);
            if (listener != null)
                listener.OnAuthenticated(authType, false);
        }

        /// <summary>
        /// Answers false at once, and does nothing when the callback is null.
        /// </summary>
        public void HasInvitations(Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }

        /// <summary>
        /// These calls only log. No callback or listener method runs, so a caller waiting for a
        /// reply gets none from this transport.
        /// </summary>
        public void SendGlobalChatMessage(string message) { Unsupported("SendGlobalChatMessage"); }
        public void SendClanChatMessage(string message) { Unsupported("SendClanChatMessage"); }
        public void RequestLastGlobalChatMessages(int entryCount) { Unsupported("RequestLastGlobalChatMessages"); }
        public void RequestLastClanChatMessages(int entryCount) { Unsupported("RequestLastClanChatMessages"); }
        public void ChangeDisplayName(string newName) { Unsupported("ChangeDisplayName"); }
        public void ClanCreate(string name) { Unsupported("ClanCreate"); }
        public void ClanDrop() { Unsupported("ClanDrop"); }
        public void ClanJoin(string clanId) { Unsupported("ClanJoin"); }
        public void ClanLeave() { Unsupported("ClanLeave"); }
        public void ClanApplicationApprove(string applicationId) { Unsupported("ClanApplicationApprove"); }
        public void ClanApplicationReject(string applicationId) { Unsupported("ClanApplicationReject"); }
        public void ClanSearch(string name) { Unsupported("ClanSearch"); }
        public void ClanInfo(string clanId = null) { Unsupported("ClanInfo"); }
        public void ClanInvite(string inviteeId) { Unsupported("ClanInvite"); }
        public void ClanKickMember(string memberId) { Unsupported("ClanKickMember"); }
        public void ClanInvitationList(string clanId = null, string inviteeId = null) { Unsupported("ClanInvitationList"); }
        public void ClanInvitationAccept(string invitationId) { Unsupported("ClanInvitationAccept"); }
        public void ClanInvitationDecline(string invitationId) { Unsupported("ClanInvitationDecline"); }
        public void ClanBattleInvitationCreate(string inviteeClanId) { Unsupported("ClanBattleInvitationCreate"); }
        public void ClanBattleInvitationCancel() { Unsupported("ClanBattleInvitationCancel"); }
        public void ClanBattleInvitationAccept(string invitationId) { Unsupported("ClanBattleInvitationAccept"); }
        public void ClanBattleInvitationReject(string invitationId) { Unsupported("ClanBattleInvitationReject"); }
        public void ClanBattleInvitationList() { Unsupported("ClanBattleInvitationList"); }
        public void ClanBattleJoin(string invitationId) { Unsupported("ClanBattleJoin"); }
        public void ClanBattleRequestScore() { Unsupported("ClanBattleRequestScore"); }
        public void SearchPlayers(string displayName) { Unsupported("SearchPlayers"); }

        /// <summary>The room cannot be set up: the listener is told the connection failed.</summary>
        void FailRoom(string call)
        {
            Log(call + ": no relay service, the room cannot be set up");
            if (listener != null)
                listener.OnRoomConnected(false);
        }

        void Unsupported(string call)
        {
            Log(call + " is a game-service feature this transport does not have");
        }

        void Log(string message)
        {
            // The prefix marks lines from this transport in a shared log. The message goes to
            // Unity's log first, then to onLogEvent when one is set.
            message = "UnityNetworkTransport: " + message;
            Debug.Log(message);
            if (onLogEvent != null)
                onLogEvent(message);
        }
    }
}
