/*
 * Drives a Unity panel that shows the player's clan state, enables actions by role and lists clan
 * members and pending applications as rows. Awake checks every serialized reference and, only if
 * all are set, wires each button to a request on NetworkGameHandler. OnEnable and OnDisable
 * subscribe and unsubscribe the network events. Successful authentication and each clan-change
 * event trigger a fresh ClanInfo request, whose reply comes back through OnClanInfoReceived to
 * clear and redraw the panel. currentClanInfo holds the last reply, and the join and battle
 * buttons read their clan id from it.
 */
using UnityEngine;
using UnityEngine.UI;
using DaldeRio.Networking;

public class ClanInfoPanel : MonoBehaviour
{
    [SerializeField] InputField clanNameField;
    [SerializeField] Button createClanButton;
    [SerializeField] Button dropClanButton;
    [SerializeField] Button joinClanButton;
    [SerializeField] Button leaveClanButton;
    [SerializeField] Button clearButton;
    [SerializeField] Button clanBattleButton;
    [SerializeField] Text roleText;
    [SerializeField] ClanInfoPanelMember memberTemplate;
    [SerializeField] ClanInfoPanelApplication applicationTemplate;
    [SerializeField] Transform membersContainer;
    /// <summary>
    /// Null whenever no clan info is shown, in which case the join and battle buttons send an empty
    /// clan id.
    /// </summary>
    ClanInfo currentClanInfo = null;

    private void Awake()
    {
        // Collected across all checks so every missing reference is logged at once, not just the
        // first; if any is missing, no button listeners are wired.
        bool hasError = false;

        if (clanNameField == null)
        {
            Debug.LogError("ClanInfoPanel: Error [ InputField ] component \"Clan Name Field\" not set !", this);
            hasError = true;
        }

        if (createClanButton == null)
        {
            Debug.LogError("ClanInfoPanel: Error [ Button ] component \"Create Clan Button\" not set !", this);
            hasError = true;
        }

        if (dropClanButton == null)
        {
            Debug.LogError("ClanInfoPanel: Error [ Button ] component \"Drop Clan Button\" not set !", this);
            hasError = true;
        }

        if (joinClanButton == null)
        {
            Debug.LogError("ClanInfoPanel: Error [ Button ] component \"Join Clan Button\" not set !", this);
            hasError = true;
        }

        if (leaveClanButton == null)
        {
            Debug.LogError("ClanInfoPanel: Error [ Button ] component \"Leave Clan Button\" not set !", this);
            hasError = true;
        }

        if (clearButton == null)
        {
            Debug.LogError("ClanInfoPanel: Error [ Button ] component \"Clear Button\" not set !", this);
            hasError = true;
        }

        if (clanBattleButton == null)
        {
            Debug.LogError("ClanInfoPanel: Error [ Button ] component \"Clan Battle Button\" not set !", this);
            hasError = true;
        }

        if (roleText == null)
        {
            Debug.LogError("ClanInfoPanel: Error [ Text ] component \"Role Text\" not set !", this);
            hasError = true;
        }

        if (memberTemplate == null)
        {
            Debug.LogError("ClanInfoPanel: Error [ ClanInfoPanelMember ] component \"Member Template\" not set !", this);
            hasError = true;
        }

        if (applicationTemplate == null)
        {
            Debug.LogError("ClanInfoPanel: Error [ ClanInfoPanelApplication ] component \"Application Template\" not set !", this);
            hasError = true;
        }

        if (membersContainer == null)
        {
            Debug.LogError("ClanInfoPanel: Error [ Transform ] component \"Members Container\" not set !", this);
            hasError = true;
        }

        if (!hasError)
        {
            // Starts with every action disabled so nothing can be pressed before the first clan
            // info reply arrives.
            ClearPanel();

            createClanButton.onClick.AddListener(() => {
                NetworkGameHandler.Instance.ClanCreate(clanNameField.text);
            });

            dropClanButton.onClick.AddListener(() => {
                NetworkGameHandler.Instance.ClanDrop();
            });

            joinClanButton.onClick.AddListener(() => {
                // Reads currentClanInfo at click time, so it targets whichever clan the panel last
                // displayed.
                NetworkGameHandler.Instance.ClanJoin(currentClanInfo == null ? string.Empty : currentClanInfo.clanId);
            });

            leaveClanButton.onClick.AddListener(() => {
                NetworkGameHandler.Instance.ClanLeave();
            });

            clearButton.onClick.AddListener(() => {
                // Local only, with no server request: passing null runs the "no clan" branch,
                // which re-enables the name field and create button.
                OnClanInfoReceived(null);
            });
            
            clanBattleButton.onClick.AddListener(() => {
                NetworkGameHandler.Instance.ClanBattleInvitationCreate(currentClanInfo == null ? string.Empty : currentClanInfo.clanId);
            });
            
            // Hide template
            memberTemplate.gameObject.SetActive(false);
            // The clones must be activated explicitly in OnClanInfoReceived, since Instantiate
            // copies the template's inactive state.
            applicationTemplate.gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        // Each subscription is matched by a removal in OnDisable, so a disabled or destroyed panel
        // stops reacting to these events.
        NetworkEvents.OnAuthenticated += OnAuthenticated;
        NetworkEvents.OnClanInfoReceived += OnClanInfoReceived;
        NetworkEvents.OnClanCreated += OnClanCreated;
        NetworkEvents.OnDroppedClan += OnClanDropped;
        NetworkEvents.OnJoinedClan += OnClanJoined;
        NetworkEvents.OnLeftClan += OnClanLeft;
        NetworkEvents.OnKickedFromClan += OnKickedFromClan;
        NetworkEvents.OnClanApplicationCreated += OnClanApplicationCreated;
        NetworkEvents.OnClanApplicationRemoved += OnClanApplicationRemoved;
        NetworkEvents.OnClanApplicationApproved += OnClanApplicationApproved;
        NetworkEvents.OnClanApplicationRejected += OnClanApplicationRejected;
    }

    private void OnDisable()
    {
        NetworkEvents.OnAuthenticated -= OnAuthenticated;
        NetworkEvents.OnClanInfoReceived -= OnClanInfoReceived;
        NetworkEvents.OnClanCreated -= OnClanCreated;
        NetworkEvents.OnDroppedClan -= OnClanDropped;
        NetworkEvents.OnJoinedClan -= OnClanJoined;
        NetworkEvents.OnLeftClan -= OnClanLeft;
        NetworkEvents.OnKickedFromClan -= OnKickedFromClan;
        NetworkEvents.OnClanApplicationCreated -= OnClanApplicationCreated;
        NetworkEvents.OnClanApplicationRemoved -= OnClanApplicationRemoved;
        NetworkEvents.OnClanApplicationApproved -= OnClanApplicationApproved;
        NetworkEvents.OnClanApplicationRejected -= OnClanApplicationRejected;
    }

    /// <summary>
    /// Resets the panel to an all-disabled, empty state; the clear button itself is never disabled
    /// here.
    /// </summary>
    private void ClearPanel()
    {
        currentClanInfo = null;
        clanNameField.text = string.Empty;
        roleText.text = string.Empty;
        clanNameField.interactable = false;
        createClanButton.interactable = false;
        dropClanButton.interactable = false;
        joinClanButton.interactable = false;
        leaveClanButton.interactable = false;
        clanBattleButton.interactable = false;

        foreach (Transform child in membersContainer)
        {
            // The templates are children of the container too and must survive, since every row is
            // cloned from them; Destroy is deferred to the end of the frame, so the old rows
            // remain until then.
            if (child != memberTemplate.transform && child != applicationTemplate.transform)
            {
                Destroy(child.gameObject);
            }
        }
    }

    private void OnAuthenticated(AuthType type, bool isSuccess)
    {
        // A failed authentication leaves the panel as it is.
        if (isSuccess)
        {
            NetworkGameHandler.Instance.ClanInfo();
        }
    }

    private void OnClanCreated()
    {
        // Like each change handler below, this ignores the event's payload and refetches the full
        // clan info, so the display is always rebuilt from the server reply rather than patched.
        NetworkGameHandler.Instance.ClanInfo();
    }

    private void OnClanDropped()
    {
        NetworkGameHandler.Instance.ClanInfo();
    }

    private void OnClanJoined(ClanMember player)
    {
        NetworkGameHandler.Instance.ClanInfo();
    }

    private void OnClanLeft(ClanMember player)
    {
        NetworkGameHandler.Instance.ClanInfo();
    }

    private void OnKickedFromClan(ClanMember player)
    {
        NetworkGameHandler.Instance.ClanInfo();
    }

    private void OnClanApplicationCreated(ClanMembershipApplication application)
    {
        NetworkGameHandler.Instance.ClanInfo();
    }

    private void OnClanApplicationRemoved(ClanMembershipApplication application)
    {
        NetworkGameHandler.Instance.ClanInfo();
    }

    private void OnClanApplicationApproved(ClanMembershipApplication application)
    {
        NetworkGameHandler.Instance.ClanInfo();
    }

    private void OnClanApplicationRejected(ClanMembershipApplication application)
    {
        NetworkGameHandler.Instance.ClanInfo();
    }

    /// <summary>
    /// Rebuilds the whole panel from a server reply, or from null meaning the player has no clan.
    /// </summary>
    private void OnClanInfoReceived(ClanInfo data)
    {
        ClearPanel();
        // Assigned after ClearPanel because ClearPanel resets it to null.
        currentClanInfo = data;

        if (data == null)
        {
            clanNameField.interactable = true;
            createClanButton.interactable = true;
            return;
        }

        clanNameField.text = data.clanName;
        roleText.text = data.role;

        // Role decides the enabled actions: "Owner" gets drop; "Member" or "Pending" get leave;
        // "None" gets join and clan battle; any other role string leaves every action disabled.
        if (data.role == "Owner")
        {
            dropClanButton.interactable = true;
        }
        else if (data.role == "Member" || data.role == "Pending")
        {
            leaveClanButton.interactable = true;
        }
        else if (data.role == "None")
        {
            joinClanButton.interactable = true;
            clanBattleButton.interactable = true;
        }

        // Passed to each row's Init; true only for "Owner", so only the owner's rows are built in
        // leader mode.
        bool leader = data.role == "Owner";

        // Applications are instantiated before members, and each clone is appended as the
        // container's last child, so application rows come before member rows.
        foreach (var application in data.applications)
        {
            var applicationInstance = Instantiate(applicationTemplate, membersContainer);
            applicationInstance.Init(application, leader);
            applicationInstance.gameObject.SetActive(true);
        }

        foreach (var member in data.members)
        {
            var memberInstance = Instantiate(memberTemplate, membersContainer);
            memberInstance.Init(member, leader);
            memberInstance.gameObject.SetActive(true);
        }
    }
}
