namespace DaldeRio.Networking
{
    /// <summary>
    /// A player of a network match as a transport sees it: PeerId addresses the player in the
    /// room, GlobalUserId is the account on the game service.
    /// </summary>
    public class NetworkPlayer : INetworkPlayer
    {
        public NetworkPlayer(string globalUserId, string peerId, bool isOurself, string displayName)
        {
            GlobalUserId = globalUserId;
            SetNetworkPlayer(peerId, isOurself, displayName);
        }

        public bool IsOurself { get; set; }
        public string PeerId { get; set; }
        public string DisplayName { get; set; }
        public string GlobalUserId { get; protected set; }

        public void SetNetworkPlayer(string _peerId, bool _isOurself, string _displayName)
        {
            PeerId = _peerId;
            IsOurself = _isOurself;
            DisplayName = _displayName;
        }

        /// <summary>One line for the log.</summary>
        public virtual string Print()
        {
            return "PeerId: " + PeerId + ", GlobalUserId: " + GlobalUserId + ", DisplayName: " + DisplayName + (IsOurself ? " (self)" : string.Empty);
        }
    }
}
