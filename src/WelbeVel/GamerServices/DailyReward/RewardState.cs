namespace WelbeVel.GamerServices.DailyReward
{
    /// <summary>
    /// There is no None member, so an unset value is Locked, value zero.
    /// </summary>
    public enum RewardState
    {
        // Reward is locked
        Locked, 
        
        // Reward unlocked.
        Unlocked,

        // Reward is Current. Updated in GUI.
        Current
    }
}
