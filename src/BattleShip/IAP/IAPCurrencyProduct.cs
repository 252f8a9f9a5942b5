/*
 * On purchase, adds Amount to the account's IAP currency and opens the treasure scene loader with
 * the configured Treasures. It then raises the IAP-purchase save event. Outside the "StartMenu"
 * scene it also adds Amount to a PurchasedIAPCurrency total in secure player prefs.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.IAP.Products;
using WelbeVel.MiniGames.Treasury;
using SimpleSingleton = WelbeVel.Singleton<Account>;
using LoadInScnSingleton = WelbeVel.Singleton<LoadInScenes>;

namespace BattleShip.IAP
{
    public class IAPCurrencyProduct : DefaultProduct
    {
        [Header("Money")]
        public int Amount;

        [Header("Treasure")]
        public TreasureInfo[]      Treasures;
        public TreasuryItemsData   TreasuryItemsData;
        TreasureInfoSaveData       curInfo;
        List<TreasureItem>         curRewards;

        [Header("SpecialOffer")]
        public string DiscountUIText = string.Empty;
        public int FreeChestIndex = -1;

        protected override void ProductPurchase()
        {
            // The account field is raised directly, unlike the hard-currency product, which goes
            // through a currency property's AddCurrency.
            SimpleSingleton.Instance.IAPCurrency += Amount;

            if (LoadInScnSingleton.Instance.GetCurrentScene() != "StartMenu")
            {
                SecurePlayerPrefs.SetInt("PurchasedIAPCurrency", SecurePlayerPrefs.GetInt("PurchasedIAPCurrency", 0) + Amount);
            }

            // Opens the chests in the Treasures array, passing null as the second argument.
            TreasureSceneLoaderUI.OpenTreasure(Treasures, null);

            EventManager.SaveIAPPurchase();
        }
    }
}
