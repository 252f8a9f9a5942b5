/*
 * Callbacks a transport raises toward the game: room setup progress and connection, peers joining
 * or leaving, incoming real-time messages, chat lines, invitations, authentication results,
 * network availability and unlocked achievements. AuthType, declared here, tells which login path
 * an authentication result belongs to.
 */
using UnityEngine;
using System;
using GameSparks.RT;

namespace DaldeRio.Networking
{
	public enum AuthType
	{
		Device,
		Facebook,
		Register,
	}
	
	public interface ITransportListener
	{
		void OnRoomSetupProgress (float percent);
		void OnRoomConnected (bool success);
		void OnLeftRoom ();

		void OnParticipantLeft (NetworkPlayer participant);

		void OnPeersConnected (string[] participantIds);
		void OnPeersDisconnected (string[] participantIds);

		void OnPeerConnected (string peerID);
		void OnPeerDisconnected (string peerID);
		/// <summary>
		/// Messages arrive through two overloads, one carrying a NetworkReader and one a GameSparks
		/// RTPacket.
		/// </summary>
		void OnRealTimeMessageReceived (bool isReliable, string senderId, NetworkReader data);
		void OnRealTimeMessageReceived(bool isReliable, string senderId, RTPacket data);
		
		void OnGlobalChatMessageReceived(String sender, String message);
		void OnClanChatMessageReceived(String sender, String message);


		void OnInvitation (String name);
		
		void OnAuthenticated (AuthType type, bool isSuccess);
		void OnNetworkAvailable ();
		
		void OnAchievementUnlocked(string achievementId, string title, string message);
		
	}
}
