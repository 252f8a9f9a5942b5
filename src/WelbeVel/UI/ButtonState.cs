namespace WelbeVel.UI 
{
    /// <summary>
    /// None, DisableButton, SelectButton, HideButton
    /// </summary>
    public enum ButtonState
    {
        /// <summary>
        /// None is zero, the default when no state is set.
        /// </summary>
        None,
        DisableButton,
        SelectButton,
        // Will hide a button from the user, without interacing with it..
        HideButton
    }
}
