/*
 * Contract for a networking backend: room creation and invitations, real-time sends to all peers
 * or one peer, participant lookup, authorization, global and clan chat, clan management, clan
 * battles and player search. Init hands over the ITransportListener. Only Authorize and
 * HasInvitations take callbacks of their own. onLogEvent is a settable string callback.
 */
using System;
using System.Collections.Generic;
using GameSparks.RT;
using UnityEngine;

namespace DaldeRio.Networking
{
	public interface ITransport
	{
		void CreateWithInvitationScreen (uint minOpponents, uint maxOppponents, uint variant);
		void CreateQuickGame (
			uint minOpponents,
			uint maxOpponents,
			uint variant,
			uint skillLevel
		);
		/// <summary>
		/// Omitting variant passes 0.
		/// </summary>
		void InvitePlayerToPrivateMatch (List<string> players, uint variant=0);

		void AcceptFromInbox ();
		void AcceptInvitation (string invitationId);

		void SendMessageToAll (bool isReliable, byte[] data);
		/// <summary>
		/// Peers are addressed by an int here but by a string id in GetParticipant.
		/// </summary>
		void SendMessageToPeer (int peerId, bool isReliable, byte[] data);


		void LeaveRoom ();

		bool IsReady ();
		NetworkPlayer GetSelf();
		NetworkPlayer GetParticipant(string participantId);
		List<NetworkPlayer> GetConnectedParticipants ();
		
		void Init(ITransportListener listener);
		
		System.Action<string> onLogEvent { get; set; }

		bool IsAuthorized();

		void SendGlobalChatMessage(string message);
		void SendClanChatMessage(string message);
        
		void Authorize(
			bool silent,
			Action <bool> mAuthCallback,
			string uid = "",
			AuthType authType = AuthType.Device);
		
		void HasInvitations(Action<bool> callback);
		
		void RequestLastGlobalChatMessages(int entryCount);
		void RequestLastClanChatMessages(int entryCount);
		
		void ChangeDisplayName(string newName);
		
		void ClanCreate(string name);
		void ClanDrop();
		
		void ClanJoin(string clanId);
		void ClanLeave();
		
		void ClanApplicationApprove(string applicationId);
		void ClanApplicationReject(string applicationId);
		
		void ClanSearch(string name);
		/// <summary>
		/// Omitting clanId passes null.
		/// </summary>
		void ClanInfo(string clanId=null);
		
		void ClanInvite(string inviteeId);
		
		void ClanKickMember (string memberId);
		
		/// <summary>
		/// Both ids default to null when omitted.
		/// </summary>
		void ClanInvitationList(string clanId=null, string inviteeId=null);
		
		void ClanInvitationAccept(string invitationId);
		void ClanInvitationDecline(string invitationId);

		void ClanBattleInvitationCreate(string inviteeClanId);
		void ClanBattleInvitationCancel();
		
		void ClanBattleInvitationAccept(string invitationId);
		void ClanBattleInvitationReject(string invitationId);
		
		void ClanBattleInvitationList();
		
		void ClanBattleJoin(string invitationId);
		
		void ClanBattleRequestScore();
		
		void SearchPlayers(string displayName);
		
	}
}
