/*
 * Shows the sorted products a page at a time using only ProductsPerPage buttons. CreateButtons
 * spawns that many and groups them in a UIToggleGroup added at runtime, and page changes rebind
 * the same buttons to the next slice of the list. Selecting a button shows the matching product in
 * Preview, toggles BuyButton and moves a purchase handler onto that product. Page navigation wraps
 * in both directions, and the label shows one-based page numbers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using WelbeVel.IAP.Products;
using WelbeVel.UI;
using WelbeVel.Utility;

namespace WelbeVel.IAP.UI
{
    public class IAPPagedPrefabs : IAPLoadUIPrefabs
    {
        public Text PageNumText;
        /// <summary>
        /// Number of buttons per page; slot i on page p shows products[p * ProductsPerPage + i].
        /// </summary>
        public int ProductsPerPage;

        public UIButton NextButton;
        public UIButton PrevButton;

        /// <summary>
        /// Zero-based index of the last page.
        /// </summary>
        private int maxPages;
        private int currentPage;

        private UIToggleGroup toggleGroup;

        public IAPButtonDefault Preview;

        public GameObject BuyButton;

        private List<DefaultProduct> products;

        protected override void Awake()
        {
            // base.Awake builds the product list and calls the overridden CreateButtons before the
            // page buttons are wired.
            base.Awake();

            if (NextButton != null)
            {
                NextButton.onClick.AddListener(NextPage);
            }

            if (PrevButton != null)
            {
                PrevButton.onClick.AddListener(PrevPage);
            }
        }

        protected virtual void OnDestroy()
        {
            // Detaches the purchase handler from the product currently shown in Preview.
            if (Preview.IAPProduct != null)
            {
                Preview.IAPProduct.OnPurchase -= OnProductPurchase;
            }
        }

        protected override void CreateButtons(List<DefaultProduct> products)
        {
            // Kept for later pages; the buttons only ever show entries from this list.
            this.products = products;
            for (int i = 0; i < ProductsPerPage; i++)
            {
                // Fewer products than ProductsPerPage means fewer buttons.
                if (i == products.Count)
                {
                    break;
                }

                CreateIAPButton(products[i]);
            }

            // Added at runtime. Its button order follows currentProducts, so toggle index i is
            // page slot i.
            toggleGroup = gameObject.AddComponent<UIToggleGroup>();
            int min = Mathf.Min(currentProducts.Count, ProductsPerPage);
            toggleGroup.UIButtons = new UIButton[min];
            for (int i = 0; i < min; i++)
            {
                toggleGroup.UIButtons[i] = currentProducts[i].GetComponent<UIButton>();
            }

            toggleGroup.OnSelected += OnSelected;
            toggleGroup.RegisterButtons();
            // Previews the first product before the first button is marked selected.
            OnSelected(0);
            if (toggleGroup.UIButtons.Length > 0)
                toggleGroup.UIButtons[0].Selected = true;

            // Example: 7 products at 3 per page give ceil(2.33) - 1 = 2, shown as "1/3". No
            // products give 0.
            maxPages = Mathf.Max(0, Mathf.CeilToInt(products.Count / (float)ProductsPerPage) - 1);

            currentPage = 0;
            if (PageNumText != null)
            {
                PageNumText.text = (currentPage + 1) + "/" + (maxPages + 1);
            }
        }

        protected void NextPage()
        {
            currentPage++;
            if (currentPage > maxPages)
            {
                // Wraps from the last page back to the first.
                currentPage = 0;
            }

            SetProducts();
        }

        protected void PrevPage()
        {
            currentPage--;
            if (currentPage < 0)
            {
                // Wraps from the first page to the last.
                currentPage = maxPages;
            }

            SetProducts();
        }

        protected void SetProducts()
        {
            IAPButtonDefault current;
            for (int i = 0; i < ProductsPerPage && i < currentProducts.Count; i++)
            {
                current = currentProducts[i];
                int index = currentPage * ProductsPerPage + i;
                // Slots past the end of the list are hidden. With 7 products at 3 per page, page 2
                // shows only index 6.
                if (index < products.Count)
                {
                    current.SetProduct(products[index]);
                    current.gameObject.SetActive(true);
                }
                else
                {
                    current.gameObject.SetActive(false);
                }
            }

            int selected = toggleGroup.SelectedIndex;
            // Keeps the selected slot if it still holds a product on this page. For example, slot
            // 2 on the last page above points at index 8, so the selection resets to slot 0.
            if (currentPage * ProductsPerPage + selected < products.Count)
            {
                OnSelected(selected);
            }
            else
            {
                toggleGroup.SelectedIndex = 0;
                OnSelected(0);
            }

            if (PageNumText != null)
            {
                PageNumText.text = (currentPage + 1) + "/" + (maxPages + 1);
            }
        }

        protected void OnSelected(int value)
        {
            // Runs before Preview.SetProduct so the handler is removed from the product previewed
            // until now.
            if (Preview.IAPProduct != null)
            {
                Preview.IAPProduct.OnPurchase -= OnProductPurchase;
            }

            int number = currentPage * ProductsPerPage + value;

            if (products != null && products.Count > 0 && number < products.Count)
            {
                DefaultProduct x = products[number];
                Preview.SetProduct(x);
                x.OnPurchase += OnProductPurchase;

                // Buy stays available for consumables; other products hide it once purchased.
                BuyButton.gameObject.SetActive(x.productType == ProductType.Consumable || !x.IsPurchased);
            }
            else
            {
                Debug.LogError("Index is not valid!");
            }
        }

        protected virtual void OnProductPurchase()
        {
            // Captured before OnSelected refreshes the preview.
            IAPProduct product = Preview.IAPProduct;
            OnSelected(toggleGroup.SelectedIndex);

            // Update buttons that isBought
            IAPButtonDefault b = currentProducts.Find(x => x.ProductId == product.ID);
            // Finds the page button bound to the bought product by ID and refreshes its purchased
            // state; it is null when that product is not on the current page.
            if (b != null)
            {
                b.ProductPurchase();
            }
        }
    }
}
