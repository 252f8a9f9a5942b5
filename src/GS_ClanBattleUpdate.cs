/*
 * Plain data holders for clans, clan members, membership applications and invitations, and clan
 * battle invitations and scores. The types nest: ClanInfo holds lists of members and applications,
 * and an application points back to a ClanInfo and a ClanMember. Battle invitations and score
 * updates pair an inviter clan with an invitee clan.
 */
using System.Collections.Generic;
using GameSparks.Core;

public class ClanBattleInvitation
{
	public string id;
	public ClanInfo inviterClan;
	public ClanInfo inviteeClan;
	public List<ClanMember> inviterMembers;
	public List<ClanMember> inviteeMembers;
	/// <summary>
	/// Nullable, so a missing remaining time can be told apart from zero seconds.
	/// </summary>
	public long? secondsLeft;
}

public class ClanBattleScoreUpdate
{
	public ClanInfo inviterClan;
	public ClanInfo inviteeClan;
	public int inviterScore;
	public int inviteeScore;
}

public class ClanInfo
{
	public string clanId;
	public string clanName;
	/// <summary>
	/// Kept as free text; no values are defined here.
	/// </summary>
	public string role;
	public List<ClanMember> members;
	public List<ClanMembershipApplication> applications;
}

public class ClanMember
{
	public string id;
	public string displayName;
	public bool online;
}

public class ClanMembershipApplication
{
	public string id;
	public ClanInfo clan;
	public ClanMember player;
}

public class ClanMembershipInvitation
{
	public string id; // reference for accepting invitations
	public bool declined;
	public ClanInfo clan;
	public ClanMember inviter;
	public ClanMember invitee;
}
