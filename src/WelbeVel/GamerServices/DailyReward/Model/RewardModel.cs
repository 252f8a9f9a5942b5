/*
 * Describes one day's reward as inspector data: a display name, an amount, a ship name used for
 * ship rewards, and the reward type that picks the payout.
 */
using System;
namespace WelbeVel.GamerServices.DailyReward.Model
{
    [Serializable]
    public class RewardModel
    {
        public string Name;

        public int Amount;

        public string ShipName;

        public RewardType RewardType;
    }
}
