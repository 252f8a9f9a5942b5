using UnityEngine;

namespace WelbeVel.MiniGames
{
    /// <summary>
    /// Interface for the Rarity class.
    /// </summary>
    public interface IRarity
    {

        // Rarity of the item. The higher the number, the less likely it is for this
        // to drop. It cannot be lower than 1.
        int Rarity { get; }


        // The bigger the weight is, the likelier it is for this item to be created.
        int Weight { get; }

        
        // Determines whether this is a random item.
        bool IsRandomItem { get; }
    }
}
