using System;
using WelbeVel.GamerServices.DailyReward.Model;

namespace WelbeVel.GamerServices.DailyReward.View
{
    /// <summary>
    /// ClaimReward here is an event raised with an int, while on the model it is a method.
    /// </summary>
    public interface IDailyRewardView
    {
        // Reward model used by the view.
        IDailyRewardModel Model { get; set; }

        // Event which should be fired, when reward has been claimed.
        event Action<int> ClaimReward;

        // Set the rewards available for the daily reward view.
        void SetRewards ( RewardModel[] rewardModel );
        
        // Updates the view.
        void UpdateView ();

        // Called when reward is ready to be collected.
        void ShowAvailable ();
    }
}
