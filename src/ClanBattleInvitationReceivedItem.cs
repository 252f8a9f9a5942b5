/*
 * A row for an invitation sent to this clan, showing the inviter clan's name with accept and
 * reject buttons.
 */
using DaldeRio.Networking;
using UnityEngine;
using UnityEngine.UI;

public class ClanBattleInvitationReceivedItem : MonoBehaviour
{
    [SerializeField]
    private Button buttonAccept;

    [SerializeField]
    private Button buttonReject;

    [SerializeField]
    private Text text;

    private void Awake()
    {
        if (buttonAccept == null) 
        {
            Debug.LogError("ClanBattleInvitationReceivedItem: Error [ Button ] component \"Button Accept\" not set !", this);
        }

        if (buttonReject == null)
        {
            Debug.LogError("ClanBattleInvitationReceivedItem: Error [ Button ] component \"Button Reject\" not set !", this);
        }

        if (text == null)
        {
            Debug.LogError("ClanBattleInvitationReceivedItem: Error [ Text ] component \"Text\" not set !", this);
        }
    }

    public void Init(ClanBattleInvitation invitation)
    {
        text.text = invitation.inviterClan.clanName;

        // Init makes both buttons visible and binds them to this invitation's id. The row itself
        // is not removed here; ClanBattleInvitationsPanel rebuilds its whole list after the
        // accepted or rejected event arrives.
        buttonAccept.gameObject.SetActive(true);
        buttonReject.gameObject.SetActive(true);

        buttonAccept.onClick.AddListener(() => {
            NetworkGameHandler.Instance.ClanBattleInvitationAccept(invitation.id);
        });

        buttonReject.onClick.AddListener(() =>
        {
            NetworkGameHandler.Instance.ClanBattleInvitationReject(invitation.id);
        });
    }
}
