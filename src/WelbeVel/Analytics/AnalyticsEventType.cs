namespace WelbeVel.Analytics
{
    /// <summary>
    /// Values follow declaration order from None at zero, so inserting a member renumbers
    /// everything after it.
    /// </summary>
    public enum AnalyticsEventType
    {   
        // Undefined.
        None,
        
        // Level up event fires when player wins a level.
        LevelUp,

        // EarnCurrency event fires when player gets any kind of valuta from the inapp-store.
        EarnCurrency,

        // SpendCurrency event fires when player spends any kind of valuta from using an inapp-item.
        SpendCurrency,

        // Reward from a complete rewarded video.
        RewardVideo,

        // TutorialBegin event fires when a tutorial session begins.
        TutorialBegin,

        // TutorialComplete event fires when the final tutorial screen and has been viwed.
        TutorialComplete,

        // DailySpin event fires when player spins the wheel in the lucky wheel.
        DailySpin,

        // New game, Should only be used, to log a new game.
        NewGame,

        // ContinueGame, Should only be called in Start of Game controller.
        ContinueGame,
        
        // PresentOffer.
        PresentOffer,

        /// <summary>
        /// This is the last member, value 11. Add new events after it so existing numbers stay the
        /// same.
        /// </summary>
        TutorialSkip,
    }
}
