/*
 * Shows one pending clan membership application as a row with the applicant's display name. For a
 * clan owner it also shows approve and reject buttons that send the matching request through
 * NetworkGameHandler. Init fills the row after instantiation.
 */
using DaldeRio.Networking;
using UnityEngine;
using UnityEngine.UI;

public class ClanInfoPanelApplication : MonoBehaviour
{
    [SerializeField] private Text displayNameText;
    [SerializeField] private Button approveButton;
    [SerializeField] private Button rejectButton;

    private void Awake()
    {
        // Awake only logs unassigned references and carries on; Init uses these fields without
        // checking them.
        if (displayNameText == null)
        {
            Debug.LogError("ClanInfoPanelApplication: Error [ Text ] component \"Display Name Text\" not set !", this);
        }

        if (approveButton == null)
        {
            Debug.LogError("ClanInfoPanelApplication: Error [ Button ] component \"Approve Button\" not set !", this);
        }

        if (rejectButton == null)
        {
            Debug.LogError("ClanInfoPanelApplication: Error [ Button ] component \"Reject Button\" not set !", this);
        }
    }

    public void Init(ClanMembershipApplication application, bool isOwner)
    {
        displayNameText.text = application.player.displayName;

        // Only owners get the buttons; for everyone else they are hidden, so this row can send no
        // request.
        if (isOwner)
        {
            approveButton.gameObject.SetActive(true);
            rejectButton.gameObject.SetActive(true);
            // Each lambda captures this row's application, so a click sends the id the row was
            // initialised with.
            approveButton.onClick.AddListener(() => NetworkGameHandler.Instance.ClanApplicationApprove(application.id));
            rejectButton.onClick.AddListener(() => NetworkGameHandler.Instance.ClanApplicationReject(application.id));
        }
        else
        {
            approveButton.gameObject.SetActive(false);
            rejectButton.gameObject.SetActive(false);
        }
    }
}
