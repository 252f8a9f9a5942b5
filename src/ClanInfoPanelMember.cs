/*
 * Shows one clan member's display name and, for a clan owner, a kick button that asks
 * NetworkGameHandler to remove that member by id. Init fills the row after Awake has logged any
 * unassigned references.
 */
using DaldeRio.Networking;
using UnityEngine;
using UnityEngine.UI;

public class ClanInfoPanelMember : MonoBehaviour
{
    [SerializeField] private Text displayNameText;
    [SerializeField] private Button kickButton;

    private void Awake()
    {
        if (displayNameText == null)
        {
            Debug.LogError("ClanInfoPanelMember: Error [ Text ] component \"Display Name Text\" not set !", this);
        }

        if (kickButton == null)
        {
            Debug.LogError("ClanInfoPanelMember: Error [ Button ] component \"Kick Button\" not set !", this);
        }
    }

    public void Init(ClanMember player, bool isOwner)
    {
        displayNameText.text = player.displayName;

        // Non-owners see only the name, with the kick button hidden.
        if (isOwner)
        {
            kickButton.gameObject.SetActive(true);
            kickButton.onClick.AddListener(() => NetworkGameHandler.Instance.ClanKickMember(player.id));
        }
        else
        {
            kickButton.gameObject.SetActive(false);
        }
    }
}
