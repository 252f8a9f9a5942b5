/*
 * Shop button that sells a treasure chest for IAP currency. Both SetProduct overloads store the
 * product, cast to TreasureChestProduct, before calling the base version, so the typed field is
 * already set while the base runs. Purchase spends the chest's price, then runs the product's
 * purchase step or logs an error, and sends an analytics event outside the editor and test mode.
 * The title shown is the product's localization key, translated through I2.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Analytics;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;
using WelbeVel.IAP.UI;
using BattleShip.IAP;
using UnityEngine.EventSystems;

public class TreasurePack : IAPButtonDefault {

    protected TreasureChestProduct product;

    public override void SetProduct(IAPProduct product) {

        this.product = (TreasureChestProduct)product;

        base.SetProduct(product);
    }

    public override void SetProduct(string id) {

        // The id is looked up here as well, so the typed field is filled before
        // base.SetProduct(id) runs.
        IAPProduct = Singleton<IAPManager>.Instance.GetProduct(id);

        product = (TreasureChestProduct)IAPProduct;

        base.SetProduct(id);
    }

    public override void OnPointerClick (PointerEventData eventData) {

    }

    public void Purchase () {

        if(Account.Instance.IapCurrencyProperty.PurchaseItem(product.IAPCurrencyPrice, transform.position, name)) {

            // The currency has already been spent at this point; a null product only logs an error
            // and still sends the analytics event.
            if(product != null) {
                product.OnProductPurchase();
            }

            else {
                Debug.LogError("TreasurePack product: " + ProductId + "is NULL");
            }

            if(!Application.isEditor && !Singleton<IAPManager>.Instance.TestMode) {
                AnalyticsManager.CreateEvent("TreasureChests", AnalyticsFacilitator.IAPLocation + ": Purchased " + name);
            }
        }
    }

    protected override void SetButtonInfo () {

        if(product != null) {

            // The title is replaced only when the localization key is non-empty; Get then turns
            // the key into the localized text.
            if(TitleText != null && !string.IsNullOrEmpty(product.LocalizedTitle)) {
                TitleText.text = I2.Loc.ScriptLocalization.Get(product.LocalizedTitle);
            }

            if(PriceText != null) {
                PriceText.text = product.IAPCurrencyPrice.ToString();
            }

            if(Image != null) {
                Image.sprite = product.Sprite;
            }
        }
    }
}
