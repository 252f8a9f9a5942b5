namespace GooglePlayGames.BasicApi
{

    /// <summary>
    /// Gravity definitions for where to display popups.  The values are
    /// the same as the values documented for
    /// <code>android.view.Gravity</code>.
    /// </summary>
    public enum Gravity
    {
        /// <summary>
        /// Android Gravity values combine by OR, so TOP | CENTER_HORIZONTAL is 49.
        /// </summary>
        TOP = 48, /* 0x30 */
        BOTTOM = 80, /* 0x50 */
        LEFT = 3, /* 0x03 */
        RIGHT = 5, /* 0x05 */
        CENTER_HORIZONTAL = 1, /* 0x01 */
    }
}
