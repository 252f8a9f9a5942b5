/*
 * Declares a money product that keeps an Amount set in the inspector.
 */
using UnityEngine;
using WelbeVel.IAP.Products;

namespace BattleShip.IAP
{
    public class SoftCurrencyProduct : DefaultProduct
    {
        [Header("Money")]

        public int Amount;

        protected override void ProductPurchase()
        {
        }
    }
}
