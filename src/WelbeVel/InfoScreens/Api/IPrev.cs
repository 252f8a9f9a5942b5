namespace WelbeVel.InfoScreens.Api
{
    /// <summary>
    /// Provides and interface for pressing prev and calling Prev();
    /// </summary>
    public interface IPrev
    {
        /// <summary>
        /// It is up to the InfoController who call Prev to know when it is allowed to go to the prev screen.
        /// IE: The InfoScreens does not know the slides array, you will have to correct the bottem logic yourself.
        /// </summary>
        void Prev();
    }
}
