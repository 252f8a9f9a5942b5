/*
 * Pairs a treasure's saved info with the list of rewards it holds.
 */
using System.Collections.Generic;
using WelbeVel.MiniGames.Treasury;

namespace WelbeVel.IAP.Products
{
    public class TreasureContent
    {
        public TreasureInfoSaveData curInfo;
        public List<TreasureItem> curRewards;
    }
}
