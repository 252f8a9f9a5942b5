namespace WelbeVel.Notification
{
    /// <summary>
    /// DefaultIcon,
    /// MineIcon,
    /// ShipIcon,
    /// TreasureIcon,
    /// SpinWheelIcon,
    /// GoldIcon,
    /// </summary>
    public enum IconType
    {
        // Special icon added to every new notification.
        DefaultIcon,

        // Notification have icon for mine.
        MineIcon,

        // Notification have icon for ship.
        ShipIcon,

        // Notification have icon for treasure.
        TreasureIcon,

        // Notification have icon for wheel.
        SpinWheelIcon,
        
        // Notification have icon for gold.
        GoldIcon
    }
}
