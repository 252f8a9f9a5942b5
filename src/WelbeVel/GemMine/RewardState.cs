/*
 * Gem mine reward progress: locked, unlocked or collected.
 */
namespace WelbeVel.GemMine
{
    public enum RewardState
    {
        Locked,
        UnLocked,
        Collected
    }
}
