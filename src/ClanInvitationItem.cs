/*
 * Shows one clan invitation as a line naming the inviter and the clan. Unless the invitation was
 * already declined, it offers accept and decline buttons that send the choice through
 * NetworkGameHandler and then remove the row. ClanInvitationsPanel clones this item from a
 * template and calls Init on each clone.
 */
using DaldeRio.Networking;
using UnityEngine;
using UnityEngine.UI;

public class ClanInvitationItem : MonoBehaviour
{
    [SerializeField] private Button buttonAccept;
    [SerializeField] private Button buttonDecline;
    [SerializeField] private Text text;

    private void Awake()
    {
        if (buttonAccept == null)
        {
            Debug.LogError($"{nameof(ClanInvitationItem)}: Error [ Button ] component \"Button Accept\" not set !", this);
        }

        if (buttonDecline == null)
        {
            Debug.LogError($"{nameof(ClanInvitationItem)}: Error [ Button ] component \"Button Decline\" not set !", this);
        }

        if (text == null)
        {
            Debug.LogError($"{nameof(ClanInvitationItem)}: Error [ Text ] component \"Text\" not set !", this);
        }
    }

    public void Init(ClanMembershipInvitation invitation)
    {
        // For example, an inviter shown as X and a clan named Wolves give: X invited to join
        // "Wolves".
        text.text = $"{invitation.inviter.displayName} invited to join \"{invitation.clan.clanName}\"";

        // A declined invitation stays listed as text only, with no buttons to act on it again.
        if (invitation.declined)
        {
            buttonAccept.gameObject.SetActive(false);
            buttonDecline.gameObject.SetActive(false);
        }
        else
        {
            buttonAccept.gameObject.SetActive(true);
            buttonDecline.gameObject.SetActive(true);
            buttonAccept.onClick.AddListener(() =>
            {
                NetworkGameHandler.Instance.ClanInvitationAccept(invitation.id);
                // The row is destroyed right after the request is sent, without waiting for a
                // reply from the server.
                Destroy(gameObject);
            });
            buttonDecline.onClick.AddListener(() =>
            {
                NetworkGameHandler.Instance.ClanInvitationDecline(invitation.id);
                Destroy(gameObject);
            });
        }
    }
}
