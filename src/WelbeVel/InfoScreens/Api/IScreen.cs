namespace WelbeVel.InfoScreens.Api
{
    /// <summary>
    /// A screen the info-screen states show and hide.
    /// </summary>
    public interface IScreen
    {
        void Show();
        void Hide();
    }
}
