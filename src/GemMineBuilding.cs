/*
 * Sets the building's visual state: index 1 once the product is purchased or the saved gem-mine
 * data is active, otherwise 0. The product is looked up on enable and its purchase event is
 * subscribed, so a purchase refreshes the building immediately.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Hub;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;
using WelbeVel.IAP.UI;


public class GemMineBuilding : Building
{
    [Header("IAP")]
    [IAPProductsName] public string ProductId;

    protected GameObject _currentBuilding;

    protected IAPProduct _product;

    protected override void OnEnable()
    {
        _product = Singleton<IAPManager>.Instance.GetProduct(ProductId);
        _product.OnPurchase += UpdateBuilding;

        UpdateBuilding();

    }
    protected override void OnDisable()
    {
        // The subscription must be removed here, or a disabled building would keep reacting to
        // purchases.
        _product.OnPurchase -= UpdateBuilding;
    }

    protected virtual void UpdateBuilding()
    {
        GemMineSaveData saveData = GemMineSaveData.Load();
        int index = _product.IsPurchased || saveData.Active ? 1 : 0;
        UpdateBuilding(index);
    }
}
