/*
 * Implements Unity's ILeaderboard over a single GameSparks leaderboard. The constructor sets
 * loading and starts LoadScores, which fetches the top entries and, separately, the local player's
 * own entry into localUserScore. Match results go through ReportScore to the GameSparksScore,
 * which logs a won or lost event and then fetches its entry again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Range = UnityEngine.SocialPlatforms.Range;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.Events;

using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class GameSparksLeaderboard : ILeaderboard
{
	public static readonly string LEADERBOARD_NAME = "MATCHES_WON_LEADERBOARD";
	/// <summary>
	/// Number of top entries requested for the scores array.
	/// </summary>
	private static readonly int LOCALLY_STORED_ENTRY_COUNT = 10;

	public GameSparksLeaderboard()
	{
		loading = true;
		localUserScore = new GameSparksScore();
		LoadScores(success => 
		{
			// Cleared when the request finishes, whether it succeeded or failed.
			loading = false;
		});
	}

	// --- ILEADERBOARD ---
	public bool loading
	{
		get;
		private set;
	}

	public string id
	{
		get;
		set;
	}

	public UserScope userScope
	{
		get;
		set;
	}

	public Range range
	{
		get;
		set;
	}

	public TimeScope timeScope
	{
		get;
		set;
	}

	public IScore localUserScore
	{
		get;
		private set;
	}

	public uint maxRange
	{
		get;
		private set;
	}

	public IScore[] scores
	{
		get;
		private set;
	}

	public string title
	{
		get;
		private set;
	}

	/// <summary>
	/// Not supported; any call throws.
	/// </summary>
	public void SetUserFilter(string[] userIDs)
	{
		throw new NotSupportedException();
	}

	public void LoadScores(Action<bool> callback)
	{
		// Two independent requests: the callback reflects only the top-entries fetch, and
		// localUserScore updates on its own schedule.
		SyncSpecifiedAmountOfPlayerScores(LOCALLY_STORED_ENTRY_COUNT, callback);
		(localUserScore as GameSparksScore).SyncPlayerScore();
	}

	public void ReportScore(List<string> opponentIds, bool isMatchLost)
	{
		GameSparksScore gsScore = localUserScore as GameSparksScore;
		// The constructor always assigns a GameSparksScore, so the else branch runs only if that
		// cast does not succeed.
		if (gsScore != null) {
			if (isMatchLost) {
				gsScore.ReportMatchLost();
			}
			else {
				gsScore.ReportMatchWon(opponentIds);
			}
		} else {
			Debug.LogError("GameSparksLeaderboard: Error local player score not initialized !");
		}
	}

	private void SyncSpecifiedAmountOfPlayerScores(int entryCount, Action<bool> onScoreReceived)
	{
		new LeaderboardDataRequest ()
			.SetEntryCount (entryCount)
			.SetLeaderboardShortCode (LEADERBOARD_NAME)
			.Send (respose => 
			{
				if (respose.HasErrors) {
				    Debug.LogError ("GameSparksLeaderboards: Failed to fetch players score: " + respose.Errors.JSON);
					if (onScoreReceived != null) {
						onScoreReceived(false);
					}
				} else {
					List<IScore> gsScores = new List<IScore>();
				    foreach(GameSparks.Api.Responses.LeaderboardDataResponse._LeaderboardData entry in respose.Data)
				    {
						// Entries without a rank are skipped with a warning. The score value is
						// the skill attribute, or 0 when it is absent.
						if(entry.Rank.HasValue) {
							IScore gsScore = new Score(
								LEADERBOARD_NAME,
								entry.GetNumberValue(GameSparksScore.KEY_SKILL_ATTRIBUTE).GetValueOrDefault(0),
								entry.UserId,
								DateTime.Parse(entry.When),
								entry.JSONString,
								(int)entry.Rank.GetValueOrDefault(0)
							);
							gsScores.Add(gsScore);
						} else {
							Debug.LogWarning ("GameSparksLeaderboards: Leaderboard entry has no score ! " + entry.UserName);
						}
				    }

					// Replaced as a whole only on success; on error the previous array stays, and
					// it is null until the first success.
					scores = gsScores.ToArray();

					// Notifiy callback
				    if (onScoreReceived != null) {
						onScoreReceived (true);
					}
				}
			}); 
	}
}
