/*
 * Grants a ship bought as an in-app product, with optional gold, gems, ammo and treasure chests,
 * all through the ProductPurchase override of DefaultProduct. The ship is unlocked in ShipStats
 * first. The matching entry in the "Shop" garage menu is then refreshed, so the menu shows the
 * purchase at once. The rewards follow, and the treasure scene opens last.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Garage;
using WelbeVel.IAP.Products;
using WelbeVel.IAP.SpecialOffers;
using WelbeVel.MiniGames.Treasury;

namespace BattleShip.IAP
{
    public class ShipProduct : DefaultProduct, ISpecialOffer
    {
        [Header("SpecialOffer")]
        public string DiscountUIText = "50%";

        [Header("TreasureChest")]
        public TreasureInfo[] Treasures;
        [Header("Ship")]
        public string ShipName;
        public bool FullyUpgraded;
        public int DiscountAmount;
        public int AdditionalGold;
        public int AdditionalGems;

        public int IAPCurrencyAmount;
        public bool UseIAPCurrency;
        public AmmoType[] AdditionalAmmo;

        /// <summary>
        /// Exposes the integer DiscountAmount as a float, so 30 is returned as 30f. DiscountUIText
        /// is a separate display string and is not derived from this value.
        /// </summary>
        public float Discount
        {
            get { return DiscountAmount; }
        }

        private int chestIndex = -1;
        private System.Collections.Generic.List<TreasureContent> treasureContent;
        private TreasureContent curContent;

        protected override void ProductPurchase()
        {
            ShipStats.UnlockShip(ShipName, FullyUpgraded);
            var garage = (GarageMenu)ItemSelect<GaragePlayer>.GetInstance("Shop");
            if(garage != null)
            {
                // FindIndex gives -1 when no garage entry has a ShipID equal to ShipName; in that
                // case the menu is left as it is, but the rewards below still apply.
                var index = garage.Items.FindIndex(x => x.ShipID == this.ShipName);
                if(index != -1)
                {
                    garage.Items[index].Load(string.Empty);
                    garage.Items[index].ShouldSkipInMenu = false;
                    garage.ItemPurchased(index);
                    garage.Items[index].ShipStatsChanged();
                }
            }
            // Give player extra rewards
            if(AdditionalGold > 0)
                Singleton<Account>.Instance.HardCurrencyProperty.AddCurrency(AdditionalGold);
            if(AdditionalGems > 0)
                Singleton<Account>.Instance.IapCurrencyProperty.AddCurrency(AdditionalGems);
            EventManager.SaveIAPPurchase();

            foreach(var ammo in AdditionalAmmo)
            {
                Singleton<Account>.Instance.AddAddAmmo(ammo.Type, ammo.Amount);
            }

            TreasureSceneLoaderUI.OpenTreasure(Treasures, null);
        }

        [System.Serializable]
        public class AmmoType
        {
            public ProjectileType Type;
            public int Amount;
        }
    }
}
