/*
 * Keeps the list of clan invitations in step with network events. After a successful login it
 * requests the full list and rebuilds the rows when that list arrives. It appends one row for each
 * single invitation pushed later. Rows are clones of a hidden template parented under the
 * container, and the handlers are subscribed only while the panel is enabled.
 */
using System.Collections.Generic;
using DaldeRio.Networking;
using UnityEngine;

public class ClanInvitationsPanel : MonoBehaviour
{
    [SerializeField] private ClanInvitationItem itemTemplate;
    [SerializeField] private Transform itemContainer;

    private void Awake()
    {
        bool hasError = false;
        if (itemTemplate == null)
        {
            Debug.LogError("SearchPlayersPanel: Error [ ClanInvitationItem ] component \"Item Template\" not set !", this);
            hasError = true;
        }

        if (itemContainer == null)
        {
            Debug.LogError("SearchPlayersPanel: Error [ Transform ] component \"Item Container\" not set !", this);
            hasError = true;
        }

        // The template is hidden only when both references exist; it is the source of every row
        // and must not show as one itself.
        if (!hasError)
        {
            itemTemplate.gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        NetworkEvents.OnAuthenticated += OnAuthenticated;
        NetworkEvents.OnClanInvitationListReceived += OnClanInvitationListReceived;
        NetworkEvents.OnClanInvitationReceived += OnClanInvitationReceived;
    }

    private void OnDisable()
    {
        NetworkEvents.OnAuthenticated -= OnAuthenticated;
        NetworkEvents.OnClanInvitationListReceived -= OnClanInvitationListReceived;
        NetworkEvents.OnClanInvitationReceived -= OnClanInvitationReceived;
    }

    private void OnAuthenticated(AuthType type, bool isSuccess)
    {
        if (isSuccess)
        {
            NetworkGameHandler.Instance.ClanInvitationList(null, null);
        }
    }

    private void OnClanInvitationListReceived(List<ClanMembershipInvitation> invitations)
    {
        foreach (Transform item in itemContainer)
        {
            // The template may sit inside the container, so it is skipped here; destroying it
            // would leave nothing to clone.
            if (item != itemTemplate.transform)
            {
                Destroy(item.gameObject);
            }
        }

        foreach (var invitation in invitations)
        {
            // Reusing the single-invitation handler builds listed and pushed rows the same way.
            OnClanInvitationReceived(invitation);
        }
    }

    private void OnClanInvitationReceived(ClanMembershipInvitation invitation)
    {
        var item = Instantiate(itemTemplate, itemContainer);
        item.Init(invitation);
        item.gameObject.SetActive(true);
    }
}
