/*
 * Delivers a starter bundle. It first runs the purchase handling of every product named in Ships,
 * then adds gold, gem currency, ammo and treasure chests. Outside the StartMenu scene it also
 * keeps running totals of bought ammo and hard currency in SecurePlayerPrefs. InitializeGame reads
 * the PurchasedCurrency total and turns ads off once it is above zero.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;
using WelbeVel.IAP.UI;
using WelbeVel.MiniGames.Treasury;

namespace BattleShip.IAP
{
    public class StarterPackProduct : DefaultProduct
    {
        [Header("StarterPack")]
        public bool BestOffer;
        public int HardCurrency;
        public int IAPCurrency;
        public AmmoType[] Ammo;
        [Header("SpecialOffer")]
        public string DiscountUIText = string.Empty;

        public TreasureInfo[] Treasures;
        public Sprite SelectedSprite;
        [IAPProductsName]
        public string[] Ships;

        protected override void ProductPurchase()
        {
            foreach(var ship in Ships)
            {
                // Each entry is looked up by product name in IAPManager and its OnProductPurchase
                // is called, so the bundle also grants whatever those products grant.
                var product = Singleton<IAPManager>.Instance.GetProduct(ship);
                product.OnProductPurchase();
            }
            Singleton<Account>.Instance.HardCurrencyProperty.AddCurrency(HardCurrency);
            Singleton<Account>.Instance.IapCurrencyProperty.AddCurrency(IAPCurrency);

            foreach(var ammo in Ammo)
            {
                Singleton<Account>.Instance.AddAddAmmo(ammo.Type, ammo.Amount);
                if (Singleton<LoadInScenes>.Instance.GetCurrentScene() != "StartMenu")//so, not in the growth tutorial
                {
                    // Adds this ammo amount to a counter kept per type, whose key is the fixed
                    // prefix plus the type name; for example, a stored 5 with Amount 10 becomes
                    // 15.
                    SecurePlayerPrefs.SetInt("PurchedIAPAmmo" + ammo.Type.ToString(), SecurePlayerPrefs.GetInt("PurchedIAPAmmo" + ammo.Type.ToString(), 0) + ammo.Amount);
                }
            }
            if(Singleton<LoadInScenes>.Instance.GetCurrentScene() != "StartMenu")//so, not in the growth tutorial
            {
                SecurePlayerPrefs.SetInt("PurchasedCurrency", SecurePlayerPrefs.GetInt("PurchasedCurrency", 0) + HardCurrency);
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
