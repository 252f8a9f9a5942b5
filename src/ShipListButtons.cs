/*
 * Pages through a list of product objects, showing ProductsPerPage of them at a time at the IAPPos
 * anchor points. Start counts the products and pages and shows page 1. LeftButton and RightButton
 * keep CurrentPage within 1 to amountOfPages and call UpdateList. UpdateList hides every product,
 * activates the slice for the page, moves each one to its anchor and writes "page/total" into
 * PageNumText.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.IAP.UI;

public class ShipListButtons : MonoBehaviour
{
    public IAPLoadUIPrefabs IAPLoad;
    public Text PageNumText;
    private int amountOfProducts;
    public int ProductsPerPage = 4;
    public int RowsPerPage = 2;
    private int amountOfPages;
    private bool EvenAmount;
    private int CurrentPage = 1;
    public List<Transform> IAPPos = new List<Transform>();
    public List<GameObject> Products = new List<GameObject>();

    private void Start()
    {
        amountOfProducts = Products.Count;

        // Float division makes the page count round up: 10 products at 4 per page gives 2.5, so 3
        // pages. 8 products gives exactly 2, and EvenAmount is true.
        float check = (float)amountOfProducts / (float)ProductsPerPage;

        amountOfPages = Mathf.CeilToInt(check);
        DisableProducts();
        UpdateList(1);

        if (check > amountOfPages)
        {
            EvenAmount = false;
        }
        else if (check < amountOfPages)
        {
            EvenAmount = false;
        }
        else
        {
            EvenAmount = true;
        }

    }

    public void LeftButton()
    {
        if (CurrentPage > 1)
        {
            CurrentPage -= 1;
            UpdateList(CurrentPage);
        }
    }

    public void RightButton()
    {
        if (CurrentPage < amountOfPages)
        {
            CurrentPage += 1;
            UpdateList(CurrentPage);
        }
    }

    public void UpdateList(int page)
    {
        DisableProducts();
        int last = page * ProductsPerPage;
        int first = last - ProductsPerPage;

        List<GameObject> ProductsInUI = new List<GameObject>();
        // On a partial last page the loop stops once last - i reaches the product count. With 10
        // products on page 3, last is 12, so indices 8 and 9 are added and the loop stops at i =
        // 2.
        for (int i = 0; i < ProductsPerPage; i++)
        {
            if (!EvenAmount && last > amountOfProducts)
            {
                if (last - i == amountOfProducts)
                {
                    break;
                }
            }

            int ProdIndex = first + i;

            if (ProdIndex < Products.Count)
            {
                ProductsInUI.Add(Products[ProdIndex]);
            }

        }

        for (int i = 0; i < ProductsInUI.Count; i++)
        {
            ProductsInUI[i].SetActive(true);
            // IAPPos needs at least as many entries as there are products shown on one page.
            ProductsInUI[i].transform.position = IAPPos[i].position;
        }

        PageNumText.text = page + "/" + amountOfPages;

    }

    private void DisableProducts()
    {
        for (int i = 0; i < Products.Count; i++)
        {
            Products[i].SetActive(false);
        }
    }
}
