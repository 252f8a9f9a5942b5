/*
 * Runs in-app purchases through Unity IAP. Product and special-offer data load lazily from an
 * IAPInfo asset, and Start registers every product with the store under its GlobalPlatformId.
 * OnInitialized then links the store's Product objects back to the matching IAPProduct entries. A
 * purchase starts in BuyProduct and finishes later in ProcessPurchase or OnPurchaseFailed, which
 * route to ProductPurchase or FailPurchaseProduct; those run the product's own handler and then
 * raise the OnPurchase or OnFail UnityEvents. In test mode the store is never initialized and
 * BuyProduct grants products at once, and the static store controller and extension provider are
 * shared by all instances.
 */
using UnityEngine;
using UnityEngine.Events;
using WelbeVel.IAP.Products;
using WelbeVel.IAP.SpecialOffers;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace WelbeVel.IAP
{

    #region IAP Network information Error
    /// <summary>
    /// These UnityEvent subclasses are serializable, so their listeners can be wired in the Unity
    /// inspector as well as in code.
    /// </summary>
    [System.Serializable]
  public class OnProductPurchaseEvent : UnityEvent<WelbeVel.IAP.Products.IAPProduct>
  {
  }

  [System.Serializable]
  public class OnFailPurchaseProductEvent : UnityEvent<string, WelbeVel.IAP.Products.IAPProduct>
  {
  }

  [System.Serializable]
  public class OnInitializeFailEvent : UnityEvent<string>
  {
  }

  #endregion


  public class IAPManager : Singleton<IAPManager>, IStoreListener
  {
    #region Events
    public OnProductPurchaseEvent OnPurchase = new OnProductPurchaseEvent();
    public OnFailPurchaseProductEvent OnFail = new OnFailPurchaseProductEvent();
    public OnInitializeFailEvent OnInitializeFail = new OnInitializeFailEvent();
    #endregion

    #region Variables
    /// <summary>
    /// Static, so a store initialized once stays available to every instance. Start skips
    /// initialization while this is non-null, and IsInitialized requires both this and the
    /// extension provider to be set.
    /// </summary>
    protected static IStoreController m_StoreController = null;
    protected static IExtensionProvider m_StoreExtensionProvider = null;

    protected IAPInfo IAPInfo;

    protected bool dataLoaded;

    #endregion

    #region Properties
    /// <summary>
    /// Loads the data on first access from IAPInfo.LoadIAPInfo and falls back to a new empty
    /// IAPInfo when that returns null. After the first read the getter returns the cached asset, so
    /// the first use of any member triggers the load.
    /// </summary>
    protected IAPInfo IAPProductsData
    {
      get
      {
        if (IAPInfo == null)
        {
          IAPInfo = IAPInfo.LoadIAPInfo() ?? ScriptableObject.CreateInstance<IAPInfo>();
        }
        return IAPInfo;
      }
      set { IAPInfo = value; }
    }

    public bool TestMode
    {
      get
      {
        if (IAPProductsData == null) return false;
        return IAPProductsData.TestMode;
      }
    }

    public int TestVersion
    {
      get
      {
        if (IAPProductsData == null) return 0;
        return IAPProductsData.TestVersion;
      }
    }


    #endregion

    #region Abstract Methods

    public IAPProduct GetProduct(string id)
    {
      if (IAPProductsData == null) return null;
      return IAPProductsData.GetIAPProduct(id);
    }

    public IAPProduct[] GetProductGroup(string groupName)
    {
      if (IAPProductsData == null) return null;
      return IAPProductsData.GetProductGroup(groupName);
    }

    public IAPProduct[] GetAllProducts()
    {
      if (IAPProductsData == null) return null;
      return IAPProductsData.IAPProducts;
    }

    /// <summary>
    /// A missing id yields null, but if the product found is not a T, the explicit cast throws
    /// InvalidCastException.
    /// </summary>
    public T GetProduct<T>(string id) where T : IAPProduct
    {
      return (T)GetProduct(id);
    }


    public T[] GetIAPProducts<T>() where T : IAPProduct
    {
      if (IAPProductsData == null) return null;
      return IAPProductsData.GetIAPProducts<T>();
    }

        public IAPProduct[] GetIAPProducts()
        {
            return IAPProductsData.IAPProducts;
        }

    public SpecialOfferBase GetSpecialOffer(string id)
    {
      if (IAPProductsData == null) return null;
      return IAPProductsData.GetSpecialOffer(id);
    }

    public T GetSpecialOffer<T>(string id) where T : SpecialOfferBase
    {
      return (T)GetSpecialOffer(id);
    }

    public T[] GetSpecialOffers<T>() where T : SpecialOfferBase
    {
      if (IAPProductsData == null) return null;
      return IAPProductsData.GetSpecialOffers<T>();
    }

    public SpecialOfferBase[] GetSpecialOffers()
    {
      if (IAPProductsData == null) return null;
      return IAPProductsData.SpecialOffers;
    }

    /// <summary>
    /// Resolves the ID to an array position and hands over to the index overload, which hands over
    /// to the product overload, so every entry point ends in the same checks. An unknown ID reports
    /// a failure without a product, so only OnFail listeners are told.
    /// </summary>
    public void BuyProduct(string productId)
    {
      if (IAPProductsData.IAPProducts == null) return;

      int index = System.Array.FindIndex(IAPProductsData.IAPProducts, (IAPProduct p) => p.ID == productId);

      if (index < 0)
      {
        FailPurchaseProduct("ProcessPurchase: FAIL. Unrecognized product name: " + productId);
        return;
      }

      BuyProduct(index);
    }

    public void BuyProduct(int index)
    {
      if (IAPProductsData.IAPProducts == null || index < 0 || index >= IAPProductsData.IAPProducts.Length)
      {
        FailPurchaseProduct("ProcessPurchase: FAIL. Unrecognized product index: " + index);
        return;
      }

      BuyProduct(IAPProductsData.IAPProducts[index]);
    }

    public void BuyProduct(IAPProduct iapProduct)
    {
      if (iapProduct == null)
      {
        FailPurchaseProduct("ProcessPurchase: FAIL. Unrecognized product");
        return;
      }

      // Test mode grants the product at once through ProductPurchase without contacting the store,
      // so no receipt is validated and ProcessPurchase is not involved.
      if (IAPProductsData.TestMode)
      {
        ProductPurchase(iapProduct);
        return;
      }

      try
      {
        if (IsInitialized())
        {
          // The store knows products by GlobalPlatformId, the id they were registered under in
          // InitializePurchasing. InitiatePurchase only starts the flow; the outcome arrives later
          // in ProcessPurchase or OnPurchaseFailed.
          Product product = m_StoreController.products.WithID(iapProduct.GlobalPlatformId);

          if (product != null && product.availableToPurchase)
          {
            m_StoreController.InitiatePurchase(product);
          }
          else
          {
            FailPurchaseProduct("FAIL. Not purchasing product, either is not found " +
                                "or is not available for purchase ", iapProduct);
          }
        }
        else
        {
          // No product is passed here, so the product's own failure event is not raised and only
          // OnFail listeners hear of it.
          FailPurchaseProduct("In App Purchase initialize failed", null);
        }
      }
      catch (System.Exception e)
      {
        FailPurchaseProduct("FAIL. Exception during purchase " + e, iapProduct);
      }
    }

    /// <summary>
    /// Restore purchases
    /// </summary>
    public void RestorePurchases()
    {
      if (!IsInitialized())
      {
        FailPurchaseProduct("RestorePurchases FAIL. Not initialized");
        return;
      }

      // Only Apple players can restore. The callback reports only whether the request succeeded,
      // and restored items arrive one by one through ProcessPurchase; other platforms only log.
      if (Application.platform == RuntimePlatform.IPhonePlayer ||
          Application.platform == RuntimePlatform.OSXPlayer)
      {
        Debug.Log("RestorePurchases started ...");
        var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
        apple.RestoreTransactions((bool result) =>
        {
          Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
        });
      }
      else
      {
        Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
      }
    }

    #region Abstract Methods

    /// <summary>
    /// Initialize all special offers
    /// </summary>
    protected override void Ini()
    {
      if (IAPProductsData != null)
      {
        InitializeSpecialOffer();
      }
    }

    protected virtual void Start()
    {
      // The static controller check stops a second instance, or a later Start, from initializing
      // the store again, and test mode never initializes it.
      if (IAPProductsData != null && m_StoreController == null && !IAPProductsData.TestMode)
      {
        InitializePurchasing();
      }
    }

    #endregion

    /// <summary>
    /// Verify if this manager is initialized or not
    /// </summary>
    /// <returns>bool: if this manager is initialized or not</returns>
    protected bool IsInitialized()
    {
      return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    protected virtual void InitializeSpecialOffer()
    {
      if (IAPProductsData.SpecialOffers == null)
        return;

      foreach (SpecialOfferBase specialOffer in IAPProductsData.SpecialOffers)
      {
        if (specialOffer == null)
          continue;

        // Each offer gets the shared product data before its Initialize runs, so that data is
        // already in place during initialization.
        specialOffer.IAPInfo = IAPProductsData;
        specialOffer.Initialize();
      }
    }

    protected virtual void InitializePurchasing()
    {
      if (IsInitialized())
        return;

      ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

      if (IAPProductsData == null)
        return;
      if (IAPProductsData.IAPProducts == null)
        return;

      foreach (IAPProduct product in IAPProductsData.IAPProducts)
      {
        if (product == null)
          continue;

        // Each product is registered under its GlobalPlatformId with the per-store IDs from
        // GetIDs. ProcessPurchase, OnPurchaseFailed and OnInitialized later match store products
        // back by that same id.
        builder.AddProduct(product.GlobalPlatformId, product.productType, GetIDs(product.platformIds));
      }

      // Initialization is asynchronous: Unity IAP later calls OnInitialized or OnInitializeFailed
      // on this listener.
      UnityPurchasing.Initialize(this, builder);
    }

    protected IDs GetIDs(PlatformId[] IAPIds)
    {
      IDs ids = new IDs();

      foreach (PlatformId pId in IAPIds)
      {
        // Platform values other than these three cases add no store-specific ID. For example,
        // entries for Android and Iphone yield two IDs, one under GooglePlay.Name and one under
        // AppleAppStore.Name.
        switch (pId.Platform)
        {
          case Platform.Android:
            ids.Add(pId.Id, GooglePlay.Name);
            break;
          case Platform.Iphone:
            ids.Add(pId.Id, AppleAppStore.Name);
            break;
          case Platform.WindowsPhone:
            ids.Add(pId.Id, WinRT.Name);
            break;
        }
      }

      return ids;
    }

    #region listener events
    /// <summary>
    /// The steps run in order. The product's own handler runs before the OnPurchase listeners.
    /// Analytics and the Account purchase flag are set only outside the editor, and analytics is
    /// also skipped in test mode. Metadata is requested last, after lastID is set.
    /// </summary>
    protected virtual void ProductPurchase(IAPProduct product)
    {
      if (IAPProductsData.ShowDebugLogs)
      {
        Debug.Log("-------- Purchasing product: " + product.GlobalPlatformId + " --------");
      }

      product.OnProductPurchase();

      if (OnPurchase != null) { OnPurchase.Invoke(product); }

      if (!Application.isEditor)
      {
        if (!IAPProductsData.TestMode)
        {
          AnalyticsFacilitator.LogPurchase(product.ID);
        }
        Account.Instance.MadePurchase = true;
      }

      // LogTransaction receives only the metadata, so lastID carries the product ID into it; a
      // later purchase overwrites the value.
      lastID = product.ID;

      product.GetProductMetadata(LogTransaction);
    }

    string lastID;

    public virtual void LogTransaction(ProductMetadata metadata)
    {
      WelbeVel.Analytics.AnalyticsManager.Transaction(lastID, metadata.localizedPrice, metadata.isoCurrencyCode);
    }

    /// <summary>
    /// Logs only when ShowDebugLogs is on. It then notifies the product itself when one is given
    /// and always raises OnFail, passing the product, which may be null.
    /// </summary>
    protected virtual void FailPurchaseProduct(string errorMessage, IAPProduct product = null)
    {
      if (IAPProductsData.ShowDebugLogs)
      {
        if (product != null)
        {
          Debug.Log("--- FailPurchaseProduct:" + errorMessage + " product: " + product.GlobalPlatformId + " --------");
        }
        else
        {
          Debug.Log("--- FailPurchaseProduct:" + errorMessage + "--------");
        }
      }
      if (product != null)
      {
        product.OnFailPurchaseProductEvent(errorMessage);
      }

      if (OnFail != null) { OnFail.Invoke(errorMessage, product); }
    }

    public virtual void InitializeFail(string errorMessage)
    {
      // An empty reason gets a generic log message, but the listeners still receive the reason
      // unchanged.
      if (errorMessage != string.Empty)
      {
        Debug.Log("Initialize failed. FailureReason:" + errorMessage);
      }
      else
      {
        Debug.Log("In App Purchase initialize failed");
      }

      if (OnInitializeFail != null) { OnInitializeFail.Invoke(errorMessage); }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
      // Stays true in the editor, where receipts are not checked. Whatever the outcome, the method
      // returns Complete, so the store treats the transaction as finished even when the receipt is
      // invalid or the product is unknown and nothing was granted.
      bool validPurchase = true;

      if (!Application.isEditor)
      {
        // The validator checks the receipt against the Google Play and Apple key data and this
        // app's identifier. It throws IAPSecurityException when the receipt does not match.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

        try
        {
          IPurchaseReceipt[] result = validator.Validate(args.purchasedProduct.receipt);

          Debug.Log("Receipt is valid. Contents:");

          foreach (IPurchaseReceipt productReceipt in result)
          {
            Debug.Log(productReceipt.productID);
            Debug.Log(productReceipt.purchaseDate);
            Debug.Log(productReceipt.transactionID);
          }
        }
        catch (IAPSecurityException)
        {
          Debug.Log("Invalid receipt, not unlocking content");
          validPurchase = false;
        }
      }

      if (validPurchase == true)
      {
        // Called when the purchase passes validation.
        IAPProduct iapProduct = System.Array.Find(IAPProductsData.IAPProducts, (IAPProduct p) => p.GlobalPlatformId == args.purchasedProduct.definition.id);

        if (iapProduct != null)
        {
          ProductPurchase(iapProduct);
        }
        else
        {
          // If the validation is complete but the product is invalid then
          // this code will be reached.
          FailPurchaseProduct("ProcessPurchase: FAIL. Unrecognized product: " + args.purchasedProduct.definition.id);
        }
      }

      // Return a flag indicating whether this product has completely been
      // received, or if the application needs to be reminded of this purchase
      // at next app launch.  Use PurchaseProcessingResult.Pending when still
      // saving purchased products to the cloud, and when that save is delayed.
      return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Reads the static controller directly, so it needs the store to be initialized first.
    /// </summary>
    public void LogProductReceipts()
    {
      // Iterate over all products in the application catalog
      foreach (Product item in m_StoreController.products.all)
      {
        Debug.Log(item.receipt);
      }
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
      // Maps the store's Product back to its catalog entry by GlobalPlatformId. A null store
      // product or no match gives a null product, so only OnFail hears of the failure.
      FailPurchaseProduct("OnPurchaseFailed: " + failureReason, product == null ? null : System.Array.Find(IAPProductsData.IAPProducts, (IAPProduct p) => p != null && p.GlobalPlatformId == product.definition.id));
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
      if (IAPProductsData.ShowDebugLogs)
      {
        Debug.Log("OnInitialized: PASS");
      }

      // Overall Purchasing system, configured with products for this application.
      m_StoreController = controller;
      // Store specific subsystem, for accessing device-specific store features.
      m_StoreExtensionProvider = extensions;

      // Links each catalog entry to its store Product before calling Initialize, so code run
      // during Initialize already sees store metadata. Entries with no store match are skipped and
      // are not initialized here.
      foreach (IAPProduct product in IAPProductsData.IAPProducts)
      {
        if (product == null)
          continue;

        Product p = controller.products.WithID(product.GlobalPlatformId);

        if (p == null)
          continue;

        product.product = p;
        product.Initialize();
      }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
      InitializeFail(error.ToString());
    }

    #endregion

    #endregion

    /// <summary>
    /// Drives every special offer once per frame from this manager's frame loop, skipping null
    /// entries.
    /// </summary>
    protected void Update()
    {
      if (IAPProductsData != null && IAPProductsData.SpecialOffers != null)
      {
        foreach (SpecialOfferBase specialOffer in IAPProductsData.SpecialOffers)
        {
          if (specialOffer != null)
          {
            specialOffer.Update();
          }
        }
      }
    }
  }
}
