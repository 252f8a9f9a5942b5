/*
 * Turns typing in a search field into a single delayed player search, then fills a list from the
 * result. Each text change restarts a delayed coroutine and shows a busy indicator; after
 * searchDelay seconds the current text is sent through NetworkGameHandler. When a player list
 * arrives, earlier entries are replaced by activated clones of a hidden template, and the
 * indicator hides unless another search is still waiting.
 */
using System.Collections;
using DaldeRio.Networking;
using UnityEngine;
using UnityEngine.UI;

public class SearchPlayersPanel : MonoBehaviour
{
    [SerializeField]
    private InputField textField = null;
    [SerializeField]
    private GameObject searchIndicator = null;
    [SerializeField]
    private SearchPlayersPanelItem itemTemplate = null;
    [SerializeField]
    private Transform itemContainer = null;
    [SerializeField]
    private float searchDelay = 1.0f;

    private Coroutine delayedSearch = null;

    private void Awake()
    {
        bool hadError = false;

        if (null == textField)
        {
            Debug.LogError("SearchPlayersPanel: Error [ InputField ] component \"Text Field\" not set !", this);
            hadError = true;
        }
        if (null == searchIndicator)
        {
            Debug.LogError("SearchPlayersPanel: Error [ GameObject ] component \"Search Indicator\" not set !", this);
            hadError = true;
        }
        if (null == itemTemplate)
        {
            Debug.LogError("SearchPlayersPanel: Error [ SearchPlayersPanelItem ] component \"Item Template\" not set !", this);
            hadError = true;
        }
        if (null == itemContainer)
        {
            Debug.LogError("SearchPlayersPanel: Error [ Transform ] component \"Item Container\" not set !", this);
            hadError = true;
        }

        // Listeners and the template are set up only when all four references are assigned.
        if (!hadError)
        {
            textField.onValueChanged.AddListener(OnSearchTextChanged);

            // The template itself stays inactive; its clones are activated after Init.
            itemTemplate.gameObject.SetActive(false);
            HideSearchIndicator();
        }
    }

    private void OnEnable()
    {
        NetworkEvents.OnPlayerListReceived += OnPlayerListReceived;
    }

    private void OnDisable()
    {
        NetworkEvents.OnPlayerListReceived -= OnPlayerListReceived;
    }

    private void ShowSearchIndicator()
    {
        searchIndicator.SetActive(true);
    }

    private void HideSearchIndicator()
    {
        // While a search is still pending, the indicator stays on even if an older result arrives.
        if (null == delayedSearch)
        {
            searchIndicator.SetActive(false);
        }
    }

    private void OnSearchTextChanged(string value)
    {
        if (null != delayedSearch)
        {
            // Restarting the wait means that, with a 1 second delay, typing at 0 s and again at
            // 0.4 s sends one search at 1.4 s.
            StopCoroutine(delayedSearch);
        }
        delayedSearch = StartCoroutine(SearchPlayers());
        ShowSearchIndicator();
    }

    private IEnumerator SearchPlayers()
    {
        yield return new WaitForSeconds(searchDelay);

        NetworkGameHandler.Instance.SearchPlayers(textField.text);
        // Clearing the handle lets HideSearchIndicator turn the indicator off when results come
        // in.
        delayedSearch = null;
    }

    private void OnPlayerListReceived(SearchPlayersResult data)
    {
        // clear out items
        foreach (Transform child in itemContainer)
        {
            // The template is skipped so later results can still be cloned from it; Destroy takes
            // effect at the end of the frame, so iterating over the children is unaffected.
            if (child != itemTemplate.transform)
            {
                Destroy(child.gameObject);
            }
        }

        foreach (SearchPlayersItem item in data.players)
        {
            SearchPlayersPanelItem panelItem = Instantiate(itemTemplate, itemContainer);
            panelItem.Init(item);
            panelItem.gameObject.SetActive(true);
        }
        HideSearchIndicator();
    }
}
