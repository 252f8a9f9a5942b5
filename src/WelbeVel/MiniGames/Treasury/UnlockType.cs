using UnityEngine;

namespace WelbeVel.MiniGames.Treasury
{
    /// <summary>
    /// Has the same name as WelbeVel.Garage.UnlockType. Only the namespace tells them apart.
    /// </summary>
    public enum UnlockType
    {
        None,
        
        Ad,

        Gems
    }
}
