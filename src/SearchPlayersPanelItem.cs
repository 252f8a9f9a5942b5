/*
 * One result row: Init shows a player's display name and makes the invite button send a clan
 * invite for that player's id.
 */
using UnityEngine;
using UnityEngine.UI;
using DaldeRio.Networking;

public class SearchPlayersPanelItem : MonoBehaviour
{
    [SerializeField]
    private Text displayNameText = null;
    [SerializeField]
    private Button inviteButton = null;

    private void Awake()
    {
        if (null == displayNameText)
        {
            Debug.LogError("SearchPlayersPanel: Error [ Text ] component \"Display Name Text\" not set !", this);
        }

        if (null == inviteButton)
        {
            Debug.LogError("SearchPlayersPanel: Error [ Button ] component \"Invite Button\" not set !", this);
        }
    }

    public void Init(SearchPlayersItem playerData)
    {
        displayNameText.text = playerData.displayName;

        // Each Init call adds another listener, so each row should get Init only once, as the
        // panel does for every new clone.
        inviteButton.onClick.AddListener(() =>
        {
            NetworkGameHandler.Instance.ClanInvite(playerData.playerId);
        });
    }
}
