/*
 * Purchase handling adds gems and gold straight to the Account totals and unlocks ShipName without
 * full upgrades. It then refreshes that ship's entry in the "Shop" garage menu the same way
 * ShipProduct does, and opens the treasure scene.
 */
using UnityEngine;
using WelbeVel.Garage;
using WelbeVel.MiniGames.Treasury;

namespace WelbeVel.IAP.Products
{
    /// <summary>
    /// Product that gives a free ship, treasure and other items like standard gems and gold
    /// </summary>
    public class SpecialPackageProduct : DefaultProduct
    {
        [Header("Special Package")]
        public TreasureInfo[] Treasures;
        public string ShipName;
        public int GoldAmount;
        public int GemAmount;

        protected override void ProductPurchase()
        {
            Singleton<Account>.Instance.IAPCurrency += GemAmount;
            Singleton<Account>.Instance.HardCurrency += GoldAmount;

            ShipStats.UnlockShip(ShipName, false);  
            var garage = (GarageMenu)ItemSelect<GaragePlayer>.GetInstance("Shop");
            if (garage != null)
            {
                // -1 means the garage has no entry for ShipName, so the menu is not refreshed; the
                // currencies, the unlock and the treasure still apply.
                var index = garage.Items.FindIndex(x => x.ShipID == this.ShipName);
                if (index != -1)
                {
                    garage.Items[index].Load(string.Empty);
                    garage.Items[index].ShouldSkipInMenu = false;
                    garage.ItemPurchased(index);
                    garage.Items[index].ShipStatsChanged();
                }
            }
            
            TreasureSceneLoaderUI.OpenTreasure(Treasures, null);
        }
    }
}
