/*
 * Shows a product's localized store price: on Start it looks up the product named by IAPProduct
 * through IAPManager, then copies the localized price string from its metadata into PriceText when
 * the metadata arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using WelbeVel;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;
using WelbeVel.IAP.UI;

public class IAPGetPrice : MonoBehaviour
{
    [IAPProductsName]
    public string IAPProduct;
    public Text PriceText;

    // Use this for initialization
    void Start()
    {
        IAPProduct prod = Singleton<IAPManager>.Instance.GetProduct(IAPProduct);
        prod.GetProductMetadata(ProductMetadata);
    }

    void ProductMetadata(ProductMetadata productMetadata)
    {
        PriceText.text = productMetadata.localizedPriceString;
    }
}
