using System;
using WelbeVel.GamerServices.DailyReward.Model;
using WelbeVel.GamerServices.DailyReward.Service;
using WelbeVel.GamerServices.DailyReward.View;

namespace WelbeVel.GamerServices.DailyReward.Controller
{
    /// <summary>
    /// Model, View and Service are settable, so they can be assigned from outside before Init and
    /// CheckForReward are called.
    /// </summary>
    public interface IDailyRewardController
    {
        event Action <bool> OnRewardedResult;

        /// <summary>
        /// Carries an int, while OnRewardedResult carries only a bool.
        /// </summary>
        event Action<int> OnRewarded;

        // IDailyRewardModel for the controller.
        IDailyRewardModel Model { get; set; }

        // IDailyRewardView for the controller.
        IDailyRewardView View { get; set; }

        // IDailyRewardService for controller.
        IDailyRewardService Service { get; set; }

        // Check if there is a reward available.
        bool RewardAvailable { get; set; }
        
        /// <summary>
        /// Init the specified maxDays, resetAfterAbscence and resetAfterMaxDays parameters.
        /// </summary>
        /// <description>
        /// After Init is called once, make sure to call Check For Reward to setup the Tile collection.
        /// </description>
        /// <param name="maxDays"></param>
        /// <param name="resetAfterAbscence"></param>
        /// <param name="resetAfterMaxDays"></param>
        void Init ( int maxDays, bool resetAfterAbscence, bool resetAfterMaxDays );

        // Checks if there is a reward avialable that the palyer can collect.
        void CheckForReward ();
    }
}
