/*
 * Shows one page at a time from an ordered list, starting with the first page, and calls the
 * overridable OnFinished after the last.
 */
using UnityEngine;

public class UIPageSequence : MonoBehaviour {
    public GameObject[] Pages;

    private int currentIndex = 0;

    void Awake()
    {
        if (Pages != null && Pages.Length > 0)
        {
            foreach (GameObject item in Pages)
            {
                item.SetActive(false);
            }
            Pages[0].SetActive(true);
        }
    }

    public void SkipTo(int page)
    {
        // Only pages 1 to Length - 1 are accepted; other values leave the sequence unchanged.
        if (page < Pages.Length && page > 0)
        {
            Pages[currentIndex].SetActive(false);
            Pages[page].SetActive(true);
            currentIndex = page;
        }
    }

    public void Next()
    {
        Pages[currentIndex++].SetActive(false);
        // Past the last page every page is hidden before OnFinished runs.
        if (currentIndex < Pages.Length)
            Pages[currentIndex].SetActive(true);
        else
            OnFinished();
    }

    protected virtual void OnFinished()
    {

    }
}
