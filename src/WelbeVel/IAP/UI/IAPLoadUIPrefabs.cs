/*
 * Fills a store panel with one button per product. On Awake it takes every DefaultProduct from
 * IAPManager that has ShowUI set and keeps those whose exact runtime type is listed in Types, or
 * all of them when Types is empty. It sorts them by price and passes them to CreateButtons. Each
 * button is a copy of Prefab parented under SpawnParent, named after the product ID and bound to
 * its product through IAPButtonDefault. Spawned buttons are recorded in currentProducts in
 * creation order, which subclasses use to reach them by index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using WelbeVel.IAP.Products;
using WelbeVel.UI;
using WelbeVel.Utility;

namespace WelbeVel.IAP.UI
{
    public class IAPLoadUIPrefabs : MonoBehaviour
    {
        public enum OrderByType
        {
            Ascend,
            Descend
        }

        public enum OrderPropertyType
        {
            Price,
            Name,
            Id
        }

        /// <summary>
        /// Type names, resolved with System.Type.GetType in Awake.
        /// </summary>
        [IAPType]
        public string[] Types;

        /// <summary>
        /// Used by OrderList to choose the sort key.
        /// </summary>
        public OrderPropertyType OrderProperty;
        public OrderByType OrderBy;

        public GameObject Prefab;
        public Transform SpawnParent;

        protected List<IAPButtonDefault> currentProducts = new List<IAPButtonDefault>();

        public List<IAPButtonDefault> CurrentProducts
        {
            get
            {
                return currentProducts;
            }
        }

        protected virtual void Awake()
        {
            // Without a Prefab, no buttons are made and CreateButtons is never reached.
            if (Prefab == null)
            {
                Debug.LogError("IAPButtonPrefab is NULL");
                return;
            }

            // Defaults to this object's own transform.
            if (SpawnParent == null)
                SpawnParent = transform;

            System.Type[] TypesArray = new System.Type[Types.Length];

            for (int i = 0; i < Types.Length; i++)
            {
                // A name that does not resolve leaves null in the array, and null matches no
                // product type.
                TypesArray[i] = System.Type.GetType(Types[i]);
            }

            IAPProduct[] IAPProducts = Singleton<IAPManager>.Instance.GetAllProducts();
            List<DefaultProduct> products = new List<DefaultProduct>();

            foreach (var product in IAPProducts)
            {
                DefaultProduct defaultProduct = product as DefaultProduct;

                // Only DefaultProduct instances with ShowUI set qualify; other IAPProduct kinds
                // are skipped.
                if ((product != null) && (defaultProduct != null) && defaultProduct.ShowUI)
                {
                    // An empty Types list accepts every product. Otherwise the runtime type must
                    // equal one entry of TypesArray exactly, so subclasses of a listed type do not
                    // match.
                    if (Types.Length == 0)
                    {
                        products.Add(defaultProduct);
                    }
                    else if (System.Array.IndexOf(TypesArray, product.GetType()) >= 0)
                    {
                        products.Add(defaultProduct);
                    }
                }
            }

            switch (OrderBy)
            {
                case OrderByType.Ascend:
                    // Awake sorts by Price in the chosen direction. LINQ OrderBy is stable, so
                    // products with equal prices keep the order from GetAllProducts.
                    products = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(products, x => x.Price));
                    break;
                case OrderByType.Descend:
                    products = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderByDescending(products, x => x.Price));
                    break;
            }

            CreateButtons(products);
        }

        /// <summary>
        /// Returns a new sorted list for the OrderBy and OrderProperty pair. A value matched by no
        /// case returns the input list unchanged.
        /// </summary>
        protected virtual List<DefaultProduct> OrderList(List<DefaultProduct> products)
        {
            switch (OrderBy)
            {
                case OrderByType.Ascend:
                    switch (OrderProperty)
                    {
                        case OrderPropertyType.Price:
                            return System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(products, x => x.Price));

                        case OrderPropertyType.Name:
                            return System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(products, x => x.name));

                        case OrderPropertyType.Id:
                            return System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(products, x => x.ID));
                    }
                    break;
                case OrderByType.Descend:
                    switch (OrderProperty)
                    {
                        case OrderPropertyType.Price:
                            return System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderByDescending(products, x => x.Price));

                        case OrderPropertyType.Name:
                            return System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderByDescending(products, x => x.name));

                        case OrderPropertyType.Id:
                            return System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderByDescending(products, x => x.ID));
                    }
                    break;
            }

            return products;
        }

        protected virtual void CreateButtons(List<DefaultProduct> products)
        {
            foreach (DefaultProduct product in products)
            {
                CreateIAPButton(product);
            }
        }

        protected virtual void CreateIAPButton(IAPProduct product)
        {
            // The copy is created under SpawnParent, so it sits in the panel's hierarchy.
            GameObject go = Instantiate(Prefab.gameObject, SpawnParent);
            go.name = product.ID;
            // The cast requires the prefab root to carry a RectTransform; otherwise it throws
            // InvalidCastException.
            RectTransform rt = (RectTransform)go.transform;

            rt.ResetLocalRectTransform();

            // Looks on the root first and then in the children.
            IAPButtonDefault buttonDefault = go.GetComponent<IAPButtonDefault>() ?? go.GetComponentInChildren<IAPButtonDefault>();
            if (buttonDefault != null)
            {
                buttonDefault.SetProduct(product);
            }

            // Added even when no button component was found, so list indices stay aligned with
            // spawn order.
            currentProducts.Add(buttonDefault);
        }
    }
}
