/*
 * Defines the default in-app product: inspector-set title, price, description and sprite, plus a
 * LocalizationSettings choice for each field between those values and the store's localized
 * metadata. GetProductMetadata always answers immediately. When the store product is not linked
 * yet, it answers with the inspector values and keeps the callback, and Initialize replays the
 * kept callbacks once the store product is present.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using WelbeVel.Notification;

namespace WelbeVel.IAP.Products
{
  [Serializable]
  public class LocalizationSettings
  {
    public bool UseLocalizedTitel = true;
    public bool UseLocalizedPrice = true;
    public bool UseLocalizedDescription = true;
  }

  public class DefaultProduct : IAPProduct
  {
    #region Variables

    [Header("Product Info")]
    public bool ShowUI;
    public string Titel;
    [I2.Loc.TermsPopup] public string LocalizedTitle;
    public float Price;
    public int IAPCurrencyPrice;
    public Sprite Sprite;
    public IconType pushNotificationIcon;
    [TextArea(5, 5)] public string Description;

    /// <summary>
    /// Holds the callbacks that asked for metadata before the store product was linked. Initialize
    /// replays them, and RemoveProductMetadata takes one out.
    /// </summary>
    protected Action<ProductMetadata> metadataCallBack;

    [SerializeField]
    protected LocalizationSettings localisationSettings = new LocalizationSettings();

    #endregion

    #region Properties

    public LocalizationSettings LocalisationSettings
    {
      get { return localisationSettings; }
    }

    #endregion

    /// <summary>
    /// Each field comes from the store metadata or the inspector value according to its own
    /// setting, except the currency code, which always comes from the store. For example, with
    /// UseLocalizedPrice off and Price 4.99, the amount is 4.99 and the string is "€ " followed by
    /// 4.99 formatted in the current culture.
    /// </summary>
    public override void GetProductMetadata(Action<ProductMetadata> callback)
    {
      if (product != null)
      {
        //String
        string localizedIsoCode = product.metadata.isoCurrencyCode;
        string localizedDescription = localisationSettings.UseLocalizedDescription
            ? product.metadata.localizedDescription
            : Description;

        //decimel
        decimal localizedPriceAmount = localisationSettings.UseLocalizedPrice ?
                                       product.metadata.localizedPrice : (decimal)Price;

        //String
        string localizedPriceString = localisationSettings.UseLocalizedPrice ?
            product.metadata.localizedPriceString : "€ " + Price.ToString();

        //String
        string localizedTitle = localisationSettings.UseLocalizedTitel ?
                                product.metadata.localizedTitle : Titel;

        callback(new ProductMetadata(localizedPriceString, localizedTitle,
            localizedDescription, localizedIsoCode, localizedPriceAmount));
      }
      else
      {
        metadataCallBack += callback;
        // The fallback has an empty currency code and a price string with no currency symbol. For
        // example, Price 4.99 gives just the formatted 4.99.
        callback(new ProductMetadata(Price.ToString(), Titel, Description, string.Empty, (decimal)Price));
      }
    }

    public void RemoveProductMetadata(Action<ProductMetadata> callback)
    {
      metadataCallBack -= callback;
    }

    public override void Initialize()
    {
      // IAPManager assigns the store Product before calling this, so the replay takes the
      // localized branch and one multicast call reaches every stored callback.
      base.Initialize();

      if (metadataCallBack != null)
      {
        GetProductMetadata(metadataCallBack);
      }
    }

    protected override void ProductPurchase()
    {
    }
  }
}
