namespace WelbeVel.InfoScreens.Api
{
    /// <summary>
    /// Provides an INF for when a InfoScreen is shown and hidden.
    /// </summary>
    /// <description>
    /// If these commands should spawn an Animation, for fading the screen in and out,
    /// make sure that Hide() also Destroys the IInfoScreen when done. Use of IAbstractContainer or IInfoScreenContainer is mandatory.
    /// </description>
    public interface IShowable
    {
        /// <summary>
        /// Read-only through the interface, so Show and Hide are the only members here that change
        /// visibility.
        /// </summary>
        bool IsShowing { get; }

        void Show();
        void Hide();
    }
}
