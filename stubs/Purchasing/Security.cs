// Stand-in for Unity IAP receipt validation (UnityEngine.Purchasing.Security): no store receipt is valid; the tangles hold no keys.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public static class GooglePlayTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    public static class AppleTangle
    {
        public static byte[] Data() { return new byte[0]; }
    }

    public class CrossPlatformValidator
    {
        static readonly Dictionary<string, IPurchaseReceipt> issued = new Dictionary<string, IPurchaseReceipt>();

        static CrossPlatformValidator()
        {
            Engine.OnReset += () => issued.Clear();
        }

        /// <summary>
        /// The keys and bundle id are ignored; Unity IAP checks receipts against them.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        /// <summary>Only a receipt of a purchase a test approved (StandardPurchasingModule.TestApproveNextPurchase) passes.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            IPurchaseReceipt receipt;
            if (unityIAPReceipt == null || !issued.TryGetValue(unityIAPReceipt, out receipt))
                throw new IAPSecurityException("Receipt is not valid");
            return new[] { receipt };
        }

        internal static string Issue(string productId)
        {
            string transactionId = "test-" + Guid.NewGuid().ToString("N");
            string receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + transactionId + "\",\"Payload\":\"\"}";
            issued[receipt] = new Receipt { productID = productId, purchaseDate = DateTime.UtcNow, transactionID = transactionId };
            return receipt;
        }

        class Receipt : IPurchaseReceipt
        {
            public string productID { get; set; }
            public DateTime purchaseDate { get; set; }
            public string transactionID { get; set; }
        }
    }
}
