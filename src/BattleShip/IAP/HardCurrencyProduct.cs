/*
 * On purchase, credits Amount of hard currency to the account and raises the IAP-purchase save
 * event. Outside the "StartMenu" scene it also adds Amount to a running total kept in secure
 * player prefs.
 */
using UnityEngine;
using WelbeVel.IAP.Products;
using SimpleSingleton = WelbeVel.Singleton<Account>;
using LoadInScnSingleton = WelbeVel.Singleton<LoadInScenes>;

namespace BattleShip.IAP
{
    public class HardCurrencyProduct : DefaultProduct
    {
        [Header("Money")]
        public int Amount;

        [Header("SpecialOffer")]
        public string DiscountUIText = string.Empty;

        protected override void ProductPurchase()
        {
            SimpleSingleton.Instance.HardCurrencyProperty.AddCurrency(Amount);

            // Purchases made while the start menu is loaded are credited but not added to the
            // PurchasedCurrency total.
            if (LoadInScnSingleton.Instance.GetCurrentScene() != "StartMenu")
            {
                SecurePlayerPrefs.SetInt("PurchasedCurrency", SecurePlayerPrefs.GetInt("PurchasedCurrency", 0) + Amount);
            }

            EventManager.SaveIAPPurchase();
        }
    }
}
