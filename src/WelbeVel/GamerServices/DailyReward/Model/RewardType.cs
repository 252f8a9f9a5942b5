/*
 * Kinds of daily reward: two currencies, a ship and gems.
 */
namespace WelbeVel.GamerServices.DailyReward.Model
{
    public enum RewardType
    {
        Money,
        Gold,
        Ship1,
        //Gems
        Gems,
    }
}
