/*
 * Lists the clan battle invitations that involve the player's clan, one row per invitation, built
 * from three inactive template items. Clan info for an owner or member is stored as myClan and
 * triggers a request for the full list. The list handler destroys the old rows and picks a
 * template for each invitation by comparing its clans with myClan. Creation, cancel, reject and
 * accept events don't patch rows; each one requests the whole list again, so every change leads to
 * a full rebuild. Handlers are attached only while the panel is enabled.
 */
using DaldeRio.Networking;
using System.Collections.Generic;
using UnityEngine;

public class ClanBattleInvitationsPanel : MonoBehaviour
{
    [SerializeField]
    private ClanBattleInvitationSentItem sentItemTemplate;

    [SerializeField]
    private ClanBattleInvitationReceivedItem receivedItemTemplate;

    [SerializeField]
    private ClanBattleInvitationAcceptedItem acceptedItemTemplate;

    [SerializeField]
    private Transform itemContainer;

    /// <summary>
    /// Set only by OnClanInfoReceived. Until then, list events are logged and dropped, because rows
    /// can't be classified without the clan id.
    /// </summary>
    private ClanInfo myClan;

    private void Awake()
    {
        var hadErrors = false;

        if (sentItemTemplate == null)
        {
            Debug.LogError("SearchPlayersPanel: Error [ ClanInvitationItem ] component \"Sent Item Template\" not set !", this);
            hadErrors = true;
        }

        if (receivedItemTemplate == null)
        {
            Debug.LogError("SearchPlayersPanel: Error [ ClanInvitationItem ] component \"Received Item Template\" not set !", this);
            hadErrors = true;
        }

        if (acceptedItemTemplate == null)
        {
            Debug.LogError("SearchPlayersPanel: Error [ ClanInvitationItem ] component \"Accepted Item Template\" not set !", this);
            hadErrors = true;
        }

        if (itemContainer == null)
        {
            Debug.LogError("SearchPlayersPanel: Error [ Transform ] component \"Item Container\" not set !", this);
            hadErrors = true;
        }

        if (hadErrors == false)
        {
            // Templates are hidden so they serve only as sources for Instantiate; their clones
            // start inactive too and are activated after Init.
            sentItemTemplate.gameObject.SetActive(false);
            receivedItemTemplate.gameObject.SetActive(false);
            acceptedItemTemplate.gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        NetworkEvents.OnClanInfoReceived           += OnClanInfoReceived;
        NetworkEvents.OnClanBattleInvitationListReceived += OnClanBattleInvitationListReceived;
        NetworkEvents.OnClanBattleInvitationCreated    += OnClanBattleInvitationCreated;
        NetworkEvents.OnClanBattleInvitationCanceled   += OnClanBattleInvitationCanceled;
        NetworkEvents.OnClanBattleInvitationRejected  += OnClanBattleInvitationRejected;
        NetworkEvents.OnClanBattleInvitationAccepted  += OnClanBattleInvitationAccepted;
        NetworkEvents.OnClanBattleStarted             += OnClanBattleStarted;
    }

    private void OnDisable()
    {
        NetworkEvents.OnClanInfoReceived               -= OnClanInfoReceived;
        NetworkEvents.OnClanBattleInvitationListReceived -= OnClanBattleInvitationListReceived;
        NetworkEvents.OnClanBattleInvitationCreated    -= OnClanBattleInvitationCreated;
        NetworkEvents.OnClanBattleInvitationCanceled   -= OnClanBattleInvitationCanceled;
        NetworkEvents.OnClanBattleInvitationRejected   -= OnClanBattleInvitationRejected;
        NetworkEvents.OnClanBattleInvitationAccepted   -= OnClanBattleInvitationAccepted;
        NetworkEvents.OnClanBattleStarted              -= OnClanBattleStarted;
    }

    private void OnClanInfoReceived(ClanInfo clanInfo)
    {
        if (clanInfo != null)
        {
            // Any other role, or null clan info, leaves myClan as it was and requests nothing.
            if (clanInfo.role == "Owner" || clanInfo.role == "Member")
            {
                myClan = clanInfo;
                NetworkGameHandler.Instance.ClanBattleInvitationList();
            }
        }
    }

    private void OnClanBattleInvitationListReceived(List<ClanBattleInvitation> invitations)
    {
        if (myClan == null)
        {
            Debug.LogError("myClan is null", this);
            return;
        }

        // Destroy is deferred to the end of the frame, so iterating the container while destroying
        // its children does not skip any. Templates that sit in the container are kept.
        foreach (Transform child in itemContainer)
        {
            if (child != sentItemTemplate.transform && child != receivedItemTemplate.transform && child != acceptedItemTemplate.transform)
            {
                Destroy(child.gameObject);
            }
        }

        foreach (var newInvitation in invitations)
        {
            OnClanBattleInvitationReceived(newInvitation);
        }
    }

    private void OnClanBattleInvitationReceived(ClanBattleInvitation invitation)
    {
        if (myClan == null)
        {
            Debug.LogError("myClan is null", this);
            return;
        }

        // Order matters here: an invitation with secondsLeft set becomes an accepted row whichever
        // side sent it. Only otherwise do the inviter and invitee clans decide between a sent row
        // and a received row.
        if (invitation.secondsLeft != null)
        {
            var invitationObject = Instantiate(acceptedItemTemplate, itemContainer);
            invitationObject.Init(invitation);
            invitationObject.gameObject.SetActive(true);
        }
        else if (invitation.inviterClan.clanId == myClan.clanId)
        {
            var invitationObject = Instantiate(sentItemTemplate, itemContainer);
            invitationObject.Init(invitation);
            invitationObject.gameObject.SetActive(true);
        }
        else if (invitation.inviteeClan.clanId == myClan.clanId)
        {
            var invitationObject = Instantiate(receivedItemTemplate, itemContainer);
            invitationObject.Init(invitation);
            invitationObject.gameObject.SetActive(true);
        }
        else
        {
            // Neither clan matches myClan, so no row is built for this invitation.
            Debug.LogError("Got invalid invitation", this);
        }
    }

    private void OnClanBattleInvitationCreated(ClanBattleInvitation invitation)
    {
        // A single change triggers a full list request; the rebuild happens in
        // OnClanBattleInvitationListReceived.
        NetworkGameHandler.Instance.ClanBattleInvitationList();
    }

    private void OnClanBattleInvitationCanceled(ClanBattleInvitation invitation)
    {
        NetworkGameHandler.Instance.ClanBattleInvitationList();
    }

    private void OnClanBattleInvitationRejected(ClanBattleInvitation invitation)
    {
        NetworkGameHandler.Instance.ClanBattleInvitationList();
    }

    private void OnClanBattleInvitationAccepted(ClanBattleInvitation invitation)
    {
        NetworkGameHandler.Instance.ClanBattleInvitationList();
    }

    private void OnClanBattleStarted(ClanBattleInvitation invitation)
    {
        // Only logged; the list is not refreshed when the battle starts.
        Debug.Log("OnClanBattleStarted", this);
    }
}
