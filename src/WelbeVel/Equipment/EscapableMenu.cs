namespace WelbeVel.Equipment
{
    /// <summary>
    /// Back key priorities (EscapeHandler) of the equipment screens.
    /// </summary>
    public enum EscapableMenu
    {
        TutorialEquipment = 9,
        DragMenu = 14
    }
}
