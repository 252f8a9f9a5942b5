/*
 * A row for an accepted clan battle invitation: Init shows the clan names as "inviter vs invitee"
 * and a join button that asks NetworkGameHandler to join that invitation's battle.
 */
using DaldeRio.Networking;
using UnityEngine;
using UnityEngine.UI;

public class ClanBattleInvitationAcceptedItem : MonoBehaviour
{
    [SerializeField]
    private Button buttonJoin;

    [SerializeField]
    private Text text;

    private void Awake()
    {
        if (buttonJoin == null)
        {
            Debug.LogError("ClanBattleInvitationAcceptedItem: Error [ Button ] component \"Button Join\" not set !", this);
        }

        if (text == null)
        {
            Debug.LogError("ClanBattleInvitationReceivedItem: Error [ Text ] component \"Text\" not set !", this);
        }
    }

    public void Init(ClanBattleInvitation invitation)
    {
        text.text = string.Format("{0} vs {1}", invitation.inviterClan.clanName, invitation.inviteeClan.clanName);

        buttonJoin.gameObject.SetActive(true);
        // The lambda captures the invitation, so each row joins by its own id.
        buttonJoin.onClick.AddListener(() =>
        {
            NetworkGameHandler.Instance.ClanBattleJoin(invitation.id);
        });
    }
}
