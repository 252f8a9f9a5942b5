/*
 * Shop button that sells a ship for in-game IAP currency. SetProduct gets the product either by id
 * or directly, casts it to ShipProduct, fills in the price, title, image and stats, and enables
 * the button only while the product is not yet purchased. Purchase spends the currency, runs the
 * product's purchase step, refreshes the button, and sends an analytics event outside the editor
 * and test mode. OnPointerClick is overridden to do nothing, so buying happens only through
 * Purchase.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Analytics;
using WelbeVel.Equipment;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;
using WelbeVel.IAP.UI;
using BattleShip.IAP;
using UnityEngine.EventSystems;

public class ShipPack : IAPButtonDefault {

    public EquipmentStats Stats;

    public Transform GoldFxOffset;

    protected ShipProduct shipProduct;

    public override void SetProduct (string id) {

        // Any previous product's button is disabled before the product is switched.
        if(IAPProduct != null) {
            SetButtonState(false);
        }

        ProductId = id;

        // An empty id stores the id and returns, leaving IAPProduct and shipProduct as they were.
        if(id == string.Empty) {
            return;
        }

        IAPProduct = Singleton<IAPManager>.Instance.GetProduct(id);

        // The direct cast throws InvalidCastException when the product is not a ShipProduct, while
        // a null product stays null.
        shipProduct = (ShipProduct)IAPProduct;

        if(IAPProduct != null) {

            SetButtonInfo();

            SetButtonState(IAPProduct != null && !IAPProduct.IsPurchased);
        }
    }

    public override void SetProduct(IAPProduct product) {

        if(IAPProduct != null) {
            SetButtonState(false);
        }

        // product.ID is read before any null check, so this overload needs a non-null product.
        ProductId = product.ID;

        IAPProduct = product;

        shipProduct = (ShipProduct)IAPProduct;

        if(IAPProduct != null) {

            SetButtonInfo();

            SetButtonState(IAPProduct != null && !IAPProduct.IsPurchased);
        }
    }

    public override void OnPointerClick (PointerEventData eventData) {

    }

    public void Purchase () {

        if(IAPProduct != null && IAPProduct.IsPurchased) {
            return;
        }

        // The gold effect starts at GoldFxOffset when one is set, and otherwise at this button.
        Transform goldFx = GoldFxOffset != null ? GoldFxOffset : transform;

        if(Singleton<Account>.Instance.IapCurrencyProperty.PurchaseItem(shipProduct.IAPCurrencyAmount, goldFx.position, shipProduct.ShipName)) {

            shipProduct.OnProductPurchase();

            // This refresh disables the button once the purchase step marks the product as
            // purchased.
            SetButtonState(IAPProduct != null && !IAPProduct.IsPurchased);

            if(!Application.isEditor && !Singleton<IAPManager>.Instance.TestMode) {
                AnalyticsManager.CreateEvent("ShipPacks", AnalyticsFacilitator.IAPLocation + ": Purchased " + shipProduct.ShipName);
            }
        }
    }

    protected override void SetButtonInfo () {

        if(PriceText != null && shipProduct != null) {
            PriceText.text = shipProduct.IAPCurrencyAmount.ToString();
        }

        if(TitleText != null) {
            TitleText.text = shipProduct.Titel;
        }

        if(Image != null) {
            Image.sprite = shipProduct.Sprite;
        }

        SetShipStats();
    }

    protected virtual void SetShipStats () {

        PlayerShipData ship = Singleton<Database>.Instance.GetShipData(shipProduct.ShipName);

        if(ship == null || Stats == null) {
            return;
        }

        Stats.SetStats(ship, new ItemData[5]);
    }
}
