namespace WelbeVel.InfoScreens.Api
{
    /// <summary>
    /// Provides an interface for pressing Next to call Next();
    /// </summary>
    public interface INext
    {
        /// <summary>
        /// The Next Info screen should be pulled right after the current info screen has been hidden.
        /// Write the code so it doesnt load it imidiatelly after coming to the end of a list. But only if the
        /// user click next.
        /// </summary>
        void Next();
    }
}
