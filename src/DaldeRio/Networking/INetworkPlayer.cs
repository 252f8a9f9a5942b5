/*
 * Contract for a player record holding a peer id, display name and local-player flag, all set
 * together through SetNetworkPlayer.
 */
using UnityEngine;

namespace DaldeRio.Networking
{
	public interface INetworkPlayer
	{
		bool IsOurself { get; set; }
		string PeerId { get; set; }
		string DisplayName { get; set; }
		void SetNetworkPlayer(string _peerId, bool _isOurself, string _displayName);
	}
}
