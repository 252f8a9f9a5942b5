/*
 * A row for an invitation this clan sent, showing the invitee clan's name and a cancel button.
 */
using DaldeRio.Networking;
using UnityEngine;
using UnityEngine.UI;

public class ClanBattleInvitationSentItem : MonoBehaviour
{
    [SerializeField]
    private Button buttonCancel;

    [SerializeField]
    private Text text;

    private void Awake()
    {
        if (buttonCancel == null)
        {
            Debug.LogError("ClanBattleInvitationSentItem: Error [ Button ] component \"Button CANCEL\" not set !", this);
        }

        if (text == null)
        {
            Debug.LogError("ClanBattleInvitationSentItem: Error [ Text ] component \"Text\" not set !", this);
        }
    }

    public void Init(ClanBattleInvitation invitation)
    {
        text.text = invitation.inviteeClan.clanName;

        buttonCancel.gameObject.SetActive(true);
        buttonCancel.onClick.AddListener(() =>
        {
            // The cancel request carries no invitation id. The row is destroyed at once instead of
            // waiting for the list rebuilt after the canceled event.
            NetworkGameHandler.Instance.ClanBattleInvitationCancel();
            Destroy(gameObject);
        });
    }
}
