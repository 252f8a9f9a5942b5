/*
 * Holds the local player's entry on the matches-won leaderboard as a Unity IScore. A win or loss
 * is reported as a GameSparks event, with opponent ids attached to wins. When the event succeeds,
 * SyncPlayerScore fetches the player's leaderboard entry and fills value, rank, user, date and
 * league from it. ReportScore does nothing, so scores change only through those events. Until a
 * sync succeeds and finds an entry, every field keeps its default.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

using GameSparks.Core;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class GameSparksScore : IScore
{
    /// <summary>
    /// Attribute that GameSparksLeaderboard also reads for each entry's value, so both sides show
    /// the same number.
    /// </summary>
    public static readonly string KEY_SKILL_ATTRIBUTE = "SKILL_ATTR";

    private static readonly string KEY_WIN_EVENT = "WIN_MATCH_EVENT";
    private static readonly string KEY_LOST_EVENT = "LOSE_MATCH_EVENT";
    private static readonly string KEY_NEW_SKILL_LEVEL_EVENT = "NEW_SKILL_LEVEL";
    private static readonly string KEY_OPPONENT_IDS = "OPPONENT_IDS_ATTR";
    private static readonly string KEY_LEAGUE = "LEAGUE";
    private static readonly string KEY_LEAGUE_NAME = "LEAGUE_NAME";

	public GameSparksScore()
	{

	}

	#region IScore Impl

	public string leaderboardID 
	{
		get;
		set;
	}

	public long value
	{
		get;
		set;
	}

	public DateTime date 
	{
		get;
		private set;
	}

	public string formattedValue 
	{
		get;
		private set;
	}

	public string userID 
	{
		get;
		private set;
	}

	public int rank 
	{
		get;
		private set;
	}

	public int league
	{
		get;
		private set;
	}

	public string leagueName
	{
		get;
		private set;
	}

	public void ReportMatchWon(List<string> opponentIds) 
	{
		new LogEventRequest ()
			.SetEventKey (KEY_WIN_EVENT)
			.SetEventAttribute (KEY_OPPONENT_IDS, opponentIds)
			.Send (response => 
			{
				if (response.HasErrors) {
					Debug.LogError("GameSparksScore: Failed to report match won event to GS! " + response.JSONString);
				} else {
				    // Fetching again only after the event succeeds means a failed report leaves
				    // the last synced values in place.
				    SyncPlayerScore();
				}
			});
	}

	public void ReportMatchLost()
	{
        new LogEventRequest()
			.SetEventKey (KEY_LOST_EVENT)
			.Send (response => 
			{
				if (response.HasErrors) {
					Debug.LogError("GameSparksScore: Failed to report match lost event to GS! " + response.JSONString);
				} else {
					SyncPlayerScore();
				}
			});
	}

	public void ReportScore(Action<bool> callback)
	{
		// Automated with Hooks to specific events!
	}

	#endregion

	public void SyncPlayerScore()
	{
        List<string> leaderboardIds = new List<string>();
		leaderboardIds.Add(GameSparksLeaderboard.LEADERBOARD_NAME);
        new GetLeaderboardEntriesRequest()
            .SetLeaderboards(leaderboardIds)
			.Send( response =>
			{
                if (response.HasErrors)
                {
                    Debug.LogError("GameSparksLeaderboard: Failed to fetch players score: " + response.Errors.JSON);
                }
                else
                {
                    // A player with no entry yet leaves every field unchanged.
                    if (response.JSONData.ContainsKey(GameSparksLeaderboard.LEADERBOARD_NAME)) { // If Player was already declared in leaderboard
                        InitScoreFromGSResponse(response);
                    }
                }
            }
        );
	}

	private void InitScoreFromGSResponse(GameSparks.Api.Responses.GetLeaderboardEntriesResponse response) {
		GSData playerEntry = (GSData)response.JSONData[GameSparksLeaderboard.LEADERBOARD_NAME];
		// Missing ints become 0, and a missing date becomes file time zero, so defaults can be
		// told apart from real values.
		value = (playerEntry.GetInt(KEY_SKILL_ATTRIBUTE)).GetValueOrDefault(0);
		rank = playerEntry.GetInt("rank").GetValueOrDefault(0);
		userID = playerEntry.GetString("userId");
		date = playerEntry.GetDate("when").GetValueOrDefault(DateTime.FromFileTime(0));
		leaderboardID = GameSparksLeaderboard.LEADERBOARD_NAME;

		// League comes from the response's script data, not from the leaderboard entry itself.
		league = response.ScriptData.GetInt(KEY_LEAGUE).GetValueOrDefault(0);
		leagueName = response.ScriptData.GetString(KEY_LEAGUE_NAME);
	}
}
