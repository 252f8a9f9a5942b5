namespace WelbeVel.DailyReward
{
    /// <summary>
    /// RewardState, Can be used to check if a reward is today.
    /// </summary>
    public enum RewardState
    {
        /// <summary>
        /// None is zero, so a default value is neither locked, unlocked nor collected.
        /// </summary>
        None,
        
        // Reward that has not been collected.
        Locked, 
        
        // Reward that has not been collected, but is still available.
        UnLocked,
        
        // The reward IRewardModel, contains the reward and has been collected.
        Collected
    }
}
