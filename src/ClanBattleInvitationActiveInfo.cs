/*
 * Shows the pending clan battle: the inviter and invitee clan names with their member counts, and
 * the seconds left. While the component is enabled it listens to network events. Accepted, joined
 * and reminder events fill the fields from the invitation, and the started event resets them to
 * placeholders.
 */
using System;
using DaldeRio.Networking;
using UnityEngine;
using UnityEngine.UI;

public class ClanBattleInvitationActiveInfo : MonoBehaviour
{
    [SerializeField]
    private Text inviter;

    [SerializeField]
    private Text invitee;

    [SerializeField]
    private Text secondsLeft;

    private void Awake()
    {
        // UpdateInfo writes all three texts, so the placeholder reset runs only when none of them
        // is missing.
        bool hadErrors = false;

        if (inviter == null)
        {
            Debug.LogError("ClanBattleInvitationActiveInfo: Error [ Text ] component \"Inviter\" not set !", this);
            hadErrors = true;
        }

        if (invitee == null)
        {
            Debug.LogError("ClanBattleInvitationActiveInfo: Error [ Text ] component \"Invitee\" not set !", this);
            hadErrors = true;
        }

        if (secondsLeft == null)
        {
            Debug.LogError("ClanBattleInvitationActiveInfo: Error [ Text ] component \"Seconds Left\" not set !", this);
            hadErrors = true;
        }

        if (hadErrors == false)
        {
            UpdateInfo(null);
        }
    }

    private void OnEnable()
    {
        NetworkEvents.OnClanBattleInvitationAccepted += OnClanBattleInvitationAccepted;
        NetworkEvents.OnClanBattleJoined += OnClanBattleJoined;
        NetworkEvents.OnClanBattleReminder += OnClanBattleReminder;
        NetworkEvents.OnClanBattleStarted += OnClanBattleStarted;
    }

    private void OnDisable()
    {
        NetworkEvents.OnClanBattleInvitationAccepted -= OnClanBattleInvitationAccepted;
        NetworkEvents.OnClanBattleJoined -= OnClanBattleJoined;
        NetworkEvents.OnClanBattleReminder -= OnClanBattleReminder;
        NetworkEvents.OnClanBattleStarted -= OnClanBattleStarted;
    }

    private void OnClanBattleInvitationAccepted(ClanBattleInvitation invitation)
    {
        UpdateInfo(invitation);
    }

    private void OnClanBattleJoined(ClanBattleInvitation invitation)
    {
        UpdateInfo(invitation);
    }

    private void OnClanBattleReminder(ClanBattleInvitation invitation)
    {
        UpdateInfo(invitation);
    }

    private void OnClanBattleStarted(ClanBattleInvitation invitation)
    {
        // Once the battle starts, the fields are cleared back to "---" rather than showing the
        // started invitation.
        UpdateInfo(null);
    }

    private void UpdateInfo(ClanBattleInvitation invitation)
    {
        if (invitation == null)
        {
            inviter.text = "---";
            invitee.text = "---";
            secondsLeft.text = "---";
        }
        else
        {
            // Shows the clan name followed by the count of listed members; for example, a clan
            // "Red" with 3 members reads "Red (3)".
            inviter.text = string.Format("{0} ({1})", invitation.inviterClan.clanName, invitation.inviterMembers.Count);
            invitee.text = string.Format("{0} ({1})", invitation.inviteeClan.clanName, invitation.inviteeMembers.Count);
            // When secondsLeft is null the field keeps whatever it last showed, such as "---" from
            // Awake or an earlier count.
            if (invitation.secondsLeft != null)
            {
                secondsLeft.text = invitation.secondsLeft.ToString();
            }
        }
    }
}
