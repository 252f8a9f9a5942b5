using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi
{
    /// Callback to handle the receipt of an invitation.  It may have
    /// been received when the game is closed or backgrounded (a "push"
    /// notification), or when the game is in the foreground with a custom
    /// UI listening for invites.
    public delegate void InvitationReceivedDelegate(Invitation invitation,
                                                    bool shouldAutoAccept);
}
