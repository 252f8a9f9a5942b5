/*
 * Wheel slot whose prize is an IAP product. Awake looks the product up by ProductId and takes its
 * title and sprite for display. GetReward records the product as purchased and runs the product's
 * purchase handler, so winning it acts like buying it.
 */
using UnityEngine;
using I2.Loc;
using WelbeVel;
using WelbeVel.IAP.UI;
using WelbeVel.Analytics;
using WelbeVel.IAP.Products;
using WelbeVel.IAP;

namespace WelbeVel.SpinTheWheel
{
    public class IAPObjectWheelItem : WheelItemBase
    {
        [Header("Object")]
        [IAPProductsName]
        public string ProductId = string.Empty;
        public float Modifier = 1;

        protected DefaultProduct spinProduct;

        public IAPProduct IAPProduct { get; protected set; }

        protected override void Awake()
        {
            base.Awake();

            IAPProduct = Singleton<IAPManager>.Instance.GetProduct(ProductId);
            // The product registered under ProductId must be a DefaultProduct; a cast from any
            // other type throws InvalidCastException.
            spinProduct = (DefaultProduct)IAPProduct;
            singleItemName = spinProduct.Titel;
            // Prefixes the product title onto the GameObject's name.
            this.name = singleItemName + " " + this.gameObject.name;
            WinningItem.sprite = spinProduct.Sprite;
        }

        public override string PopupMessage
        {
            get
            {
                if (!string.IsNullOrEmpty(LocalisedID))
                {
                    return singleItemName + " " + ScriptLocalization.Get(LocalisedID);
                }

                return singleItemName;
            }
        }

        public override string ItemName { get
            {
                if (!string.IsNullOrEmpty(LocalisedID))
                {
                    return ScriptLocalization.Get(LocalisedID);
                }

                return singleItemName;
            }
        }

        public override void GetReward()
        {
            // Records the purchase in SecurePlayerPrefs, then runs the product's own purchase
            // handler.
            SecurePlayerPrefs.SetPurchase(ProductId);
            spinProduct.OnProductPurchase();

            if (!Application.isEditor && !Singleton<IAPManager>.Instance.TestMode)
            {
                AnalyticsManager.CreateEvent("IAP used spin", AnalyticsFacilitator.IAPLocation + ": Won " + ProductId);
            }
        }

        public override void SetValue(float value)
        {
            // Ignores the level-based value DailySpin pushes, so the prize never scales.
            return;
        }
    }
}
