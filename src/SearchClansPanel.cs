/*
 * Searches clans by name as the user types. Each edit restarts a coroutine that waits searchDelay
 * seconds before sending the current text through NetworkGameHandler. Results arrive through the
 * clan-list network event and replace the rows, which are clones of a hidden template. A search
 * indicator shows while a search is pending and hides when results arrive with no newer search
 * waiting. After successful authentication an empty search fills the list at start.
 */
using System.Collections;
using System.Collections.Generic;
using DaldeRio.Networking;
using UnityEngine;
using UnityEngine.UI;

public class SearchClansPanel : MonoBehaviour
{
    [SerializeField] private InputField textField;
    [SerializeField] private GameObject searchIndicator;
    [SerializeField] private SearchClansPanelItem itemTemplate;
    [SerializeField] private Transform itemContainer;
    /// <summary>
    /// Handle of the pending debounce coroutine; null means no search is waiting to be sent.
    /// </summary>
    private Coroutine delayedSearch;
    /// <summary>
    /// Seconds of typing pause needed before a search is sent.
    /// </summary>
    [SerializeField] private float searchDelay = 1f;

    private void Awake()
    {
        bool hasError = false;
        if (textField == null)
        {
            Debug.LogError("ClanSearchPanel: Error [ InputField ] component \"Text Field\" not set !", this);
            hasError = true;
        }

        if (searchIndicator == null)
        {
            Debug.LogError("ClanSearchPanel: Error [ GameObject ] component \"Search Indicator\" not set !", this);
            hasError = true;
        }

        if (itemTemplate == null)
        {
            Debug.LogError("ClanSearchPanel: Error [ SearchClansPanelItem ] component \"Item Template\" not set !",
                this);
            hasError = true;
        }

        if (itemContainer == null)
        {
            Debug.LogError("ClanSearchPanel: Error [ Transform ] component \"Item Container\" not set !", this);
            hasError = true;
        }

        if (!hasError)
        {
            // The text listener is added once here rather than on enable, and only when every
            // reference is set.
            textField.onValueChanged.AddListener(OnSearchTextChanged);
            itemTemplate.gameObject.SetActive(false);
            HideSearchIndicator();
        }
    }

    private void OnEnable()
    {
        NetworkEvents.OnClanListReceived += OnClanListReceived;
        NetworkEvents.OnAuthenticated += OnAuthenticated;
    }

    private void OnDisable()
    {
        NetworkEvents.OnClanListReceived -= OnClanListReceived;
        NetworkEvents.OnAuthenticated -= OnAuthenticated;
    }

    private void OnAuthenticated(AuthType type, bool isSuccess)
    {
        if (isSuccess)
        {
            NetworkGameHandler.Instance.ClanSearch(string.Empty);
        }
    }

    private void ShowSearchIndicator()
    {
        searchIndicator.SetActive(true);
    }

    private void HideSearchIndicator()
    {
        // Hiding is skipped while a debounce is pending, so results from an older search leave the
        // indicator on for a newer one still waiting.
        if (delayedSearch == null)
        {
            searchIndicator.SetActive(false);
        }
    }

    private void OnSearchTextChanged(string value)
    {
        // Stopping the previous coroutine restarts the wait. For example, with the 1 s default,
        // three letters typed 0.5 s apart send a single search 1 s after the last letter.
        if (delayedSearch != null)
        {
            StopCoroutine(delayedSearch);
        }

        delayedSearch = StartCoroutine(SearchClans());
        ShowSearchIndicator();
    }

    private IEnumerator SearchClans()
    {
        yield return new WaitForSeconds(searchDelay);
        // The field is read at send time, so the latest text is searched, not the text present
        // when the wait began.
        NetworkGameHandler.Instance.ClanSearch(textField.text);
        // Clearing the handle lets the next results hide the indicator.
        delayedSearch = null;
    }

    private void OnClanListReceived(List<ClanInfo> data)
    {
        // Old rows are cleared before the new results are added, keeping the template so it can
        // still be cloned.
        foreach (Transform item in itemContainer)
        {
            if (item != itemTemplate.transform)
            {
                Destroy(item.gameObject);
            }
        }

        foreach (var clanInfo in data)
        {
            var item = Instantiate(itemTemplate, itemContainer);
            item.Init(clanInfo);
            item.gameObject.SetActive(true);
        }

        HideSearchIndicator();
    }
}
