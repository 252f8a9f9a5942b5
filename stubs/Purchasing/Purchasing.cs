// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that initialises with the products it is given and answers unpaid — every purchase is declined.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { PaymentDeclined }

    public enum InitializationFailureReason { NoProductsAvailable }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class StandardPurchasingModule
    {
        static bool approveNext;

        static StandardPurchasingModule()
        {
            Engine.OnReset += () => approveNext = false;
        }

        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }

        /// <summary>For tests only: the next purchase started is approved (with a receipt the validator accepts) instead of declined.</summary>
        public static void TestApproveNextPurchase() { approveNext = true; }

        internal static bool TakeApproval()
        {
            bool approved = approveNext;
            approveNext = false;
            return approved;
        }
    }

    public static class GooglePlay { public const string Name = "GooglePlay"; }
    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class WinRT { public const string Name = "WinRTStore"; }

    public class IDs
    {
        internal readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
                byStore[store] = id;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId;
            // Only the GooglePlay entry of the IDs is used, else the product id; Unity IAP takes
            // the id listed for the store the app runs on.
            if (storeIDs == null || !storeIDs.byStore.TryGetValue(GooglePlay.Name, out storeId))
                storeId = id;
            products.Add(new ProductDefinition(id, storeId, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>On the next frame: OnInitialized with the builder's products, or NoProductsAvailable when there are none.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandIns.ServiceQueue.Post(() =>
            {
                if (builder.products.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                StoreController controller = new StoreController(listener, builder.products);
                listener.OnInitialized(controller, controller);
            });
        }
    }

    class StoreController : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;

        public StoreController(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            products = new ProductCollection(definitions.ConvertAll(d => new Product(d)).ToArray());
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product)
        {
            // Unity IAP hands the purchase to the store. Here, an approved purchase gets a receipt
            // that CrossPlatformValidator will accept and goes to ProcessPurchase on a later
            // frame. The Complete or Pending answer is ignored, whereas Unity IAP keeps a Pending
            // purchase open until it is confirmed.
            if (StandardPurchasingModule.TakeApproval() && product != null)
            {
                product.receipt = CrossPlatformValidator.Issue(product.definition.id);
                StandIns.ServiceQueue.Post(() => listener.ProcessPurchase(new PurchaseEventArgs(product)));
            }
            else
            {
                StandIns.ServiceQueue.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
            }
        }

        public T GetExtension<T>() { return this is T extension ? extension : default(T); }

        /// <summary>Nothing to restore: the restore succeeds and no purchase comes back.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            if (callback != null)
                StandIns.ServiceQueue.Post(() => callback(true));
        }
    }

    public class ProductCollection
    {
        readonly Product[] items;

        internal ProductCollection(Product[] items) { this.items = items; }

        public Product[] all { get { return items; } }

        public Product WithID(string id)
        {
            return Array.Find(items, p => p.definition.id == id || p.definition.storeSpecificId == id);
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            // The store has no price list: no price, title or description.
            metadata = new ProductMetadata(string.Empty, string.Empty, string.Empty, string.Empty, 0m);
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        /// <summary>
        /// Always true in this stub; in Unity IAP it depends on what the store reports for the
        /// product.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public string receipt { get; internal set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; }
    }
}
