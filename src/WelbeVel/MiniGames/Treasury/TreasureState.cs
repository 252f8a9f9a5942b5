using UnityEngine;

namespace WelbeVel.MiniGames.Treasury
{
    /// <summary>
    /// States/visible to the user.
    /// </summary>
    public enum TreasureState
    {
        /// <summary>
        /// None is zero and lies outside the player-visible states listed after it.
        /// </summary>
        None,
        
        // Player can open/collect a reward from the chest.
        CanOpen,

        // Player can unlock the chest.
        CanUnlock,

        // Player has accsess to start the unlocking.
        UnlockInProgress,

        // While server has to record a player unlocking progress.
        Unlocking
    }
}
