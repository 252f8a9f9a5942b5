namespace GooglePlayGames.BasicApi.Events
{

    /// The visibility setting for events.  Event visibility can be
    /// controlled in the Play Games Developer Console.  Developers
    /// should only need to change their visibility setting if they are
    /// specifically hiding an event on a platform.
    public enum EventVisibility
    {
        /// Event is hidden.  Events may be hidden if the developer has made
        /// new events to replace it, or if the event is not available on
        /// this platform.
        Hidden = 1,

        /// Event is visible.  Events should be visible unless there is a
        /// compelling reason to hide them.  In addition, some platforms such
        /// as Android use push notifications to notify of changes to
        /// revealed events, which can save their users from using dirty
        /// data.
        Revealed = 2,
    }
}
