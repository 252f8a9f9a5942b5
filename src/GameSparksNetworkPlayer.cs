using DaldeRio.Networking;
using GameSparks.Core;

/// <summary>
/// A match participant as GameSparks matchmaking reports it: the participant id is the player's
/// GameSparks account (GlobalUserId), and ScriptData carries what the server attached to the
/// player (selected ship, ship stats).
/// </summary>
public class GameSparksNetworkPlayer : NetworkPlayer
{
    public GameSparksNetworkPlayer(string participantId, string peerId, bool isOurself, GSData scriptData, string displayName)
        : base(participantId, peerId, isOurself, displayName)
    {
        ScriptData = scriptData ?? new GSData();
    }

    public GSData ScriptData { get; private set; }
}
