using UnityEngine;
using WelbeVel.MiniGames.Treasury;

namespace WelbeVel.IAP.Products
{
    /// <summary>
    /// Product that has the sole purpose of giving a treasure in exchange for money
    /// </summary>
    public class TreasureChestProduct : DefaultProduct
    {
        [Header("TreasureChest")]
        public TreasureInfo[] Treasures;

        protected override void ProductPurchase()
        {
            TreasureSceneLoaderUI.OpenTreasure(Treasures, null);
        }
    }
}
