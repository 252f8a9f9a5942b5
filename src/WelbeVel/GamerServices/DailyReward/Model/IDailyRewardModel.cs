using System;

namespace WelbeVel.GamerServices.DailyReward.Model
{
    /// <summary>
    /// DateTime comparisons ignore Kind, so SecureTime and LastRewardedTime must use the same time
    /// basis to be compared correctly.
    /// </summary>
    public interface IDailyRewardModel
    {
        /// <summary>
        /// The current day.
        /// </summary>
        int CurrentDay { get; set; }
        
        /// <summary>
        /// Last day to check.
        /// </summary>
        int MaxDays { get; set; }

        // The secure time.
        DateTime SecureTime { get; set; }
        
        /// <summary>
        /// The last time this player collected a reward. Used to check if the player has abused the system
        /// </summary>
        DateTime LastRewardedTime { get; set; }

        // Should the IDailyRewardModel secure time be reset of the day after rewarded is claimed,
        // does not follow the daily rewarded day.
        bool ResetAfterAbscence { get; set; }

        // Should the IDailyRewardModel be reset, after max days is passed for example 365.
        bool ResetAfterMaxDays { get; set; }


        // Claim the reward with the specified rewardId.
        void ClaimReward ( int index );
        
        //Checks if a specific day has been claimed or not
        bool RewardClaimed ( int index );
        
        // Should reset.
        void Reset ();
        
        /// <summary>
        /// Takes no parameters, unlike the controller's Init, which takes maxDays and both reset
        /// flags.
        /// </summary>
        void Init ();
    }
}
