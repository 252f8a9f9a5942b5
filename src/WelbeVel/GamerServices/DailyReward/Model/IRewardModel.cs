namespace WelbeVel.GamerServices.DailyReward.Model
{
    /// <summary>
    /// Model for a reward object.
    /// </summary>
    public interface IRewardModel
    {
        // The name of the reward
        string Name { get; set; }

        // The amount of the reward
        int Amount { get; set; }
    }
}
