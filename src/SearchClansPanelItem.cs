/*
 * Shows one clan search result with the clan name. Clicking its info button requests that clan's
 * details from NetworkGameHandler by clan id. SearchClansPanel calls Init on each clone it
 * creates.
 */
using DaldeRio.Networking;
using UnityEngine;
using UnityEngine.UI;

public class SearchClansPanelItem : MonoBehaviour
{
    [SerializeField] private Text clanNameText;
    [SerializeField] private Button infoButton;

    private void Awake()
    {
        if (clanNameText == null)
        {
            Debug.LogError("SearchPlayersPanel: Error [ Text ] component \"Clan Name Text\" not set !", this);
        }

        if (infoButton == null)
        {
            Debug.LogError("SearchPlayersPanel: Error [ Button ] component \"Info Button\" not set !", this);
        }
    }

    public void Init(ClanInfo clanInfo)
    {
        clanNameText.text = clanInfo.clanName;
        // The lambda captures clanInfo, so the click always asks for the clan this row shows.
        infoButton.onClick.AddListener(() => NetworkGameHandler.Instance.ClanInfo(clanInfo.clanId));
    }
}
