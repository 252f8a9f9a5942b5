namespace WelbeVel.SocialPlatforms
{
    /// <summary>
    /// Single, Step
    /// </summary>
    public enum AchievementProgressType
    {
        // One time unlock.
        Single,
        // Not unlocked yet, and progressed in steps.
        Step,
    }
}
