/*
 * Holds the store catalogue as a ScriptableObject and answers lookups over it. Every lookup
 * tolerates a null array and skips null entries. The ID lookups return null for an empty ID or no
 * match.
 */
using System;
using System.Linq;
using UnityEngine;
using WelbeVel.IAP.Products;
using WelbeVel.IAP.SpecialOffers;

namespace WelbeVel.IAP
{
    /// <summary>
    /// The store's catalogue: every product and special offer, loaded from Resources/IAPInfo.
    /// TestMode makes IAPManager grant a product without the store, so it stays off outside tests.
    /// </summary>
    [CreateAssetMenu(fileName = "IAPInfo", menuName = "IAP/IAPInfo")]
    public class IAPInfo : ScriptableObject
    {
        public bool TestMode;
        public int TestVersion;
        public bool ShowDebugLogs;

        public IAPProduct[] IAPProducts = new IAPProduct[0];
        public SpecialOfferBase[] SpecialOffers = new SpecialOfferBase[0];

        public static IAPInfo LoadIAPInfo()
        {
            // Returns null when no asset named IAPInfo exists in a Resources folder.
            return Resources.Load<IAPInfo>("IAPInfo");
        }

        public IAPProduct GetIAPProduct(string id)
        {
            if (string.IsNullOrEmpty(id) || IAPProducts == null) return null;
            // With duplicate IDs, the first match in array order wins.
            return Array.Find(IAPProducts, p => p != null && p.ID == id);
        }

        public IAPProduct[] GetProductGroup(string groupName)
        {
            if (IAPProducts == null) return new IAPProduct[0];
            // Exact comparison, so an empty groupName matches products left in the default empty
            // group.
            return Array.FindAll(IAPProducts, p => p != null && p.ProductGroup == groupName);
        }

        public T[] GetIAPProducts<T>() where T : IAPProduct
        {
            if (IAPProducts == null) return new T[0];
            // OfType skips null entries and also returns subclasses of T.
            return IAPProducts.OfType<T>().ToArray();
        }

        public SpecialOfferBase GetSpecialOffer(string id)
        {
            if (string.IsNullOrEmpty(id) || SpecialOffers == null) return null;
            return Array.Find(SpecialOffers, o => o != null && o.ID == id);
        }

        public T[] GetSpecialOffers<T>() where T : SpecialOfferBase
        {
            if (SpecialOffers == null) return new T[0];
            return SpecialOffers.OfType<T>().ToArray();
        }
    }
}
