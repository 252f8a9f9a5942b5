/*
 * Connects GameSparks achievements to Unity's achievement types and to an ITransportListener. The
 * constructor subscribes to the static AchievementEarnedMessage listener, which forwards each
 * unlock to the listener, and then loads the player's earned achievements once with no callback so
 * the cache is filled. Progress is reported by logging an event whose key is the given achievement
 * event id. Descriptions are built from the full achievement list with each achievement's earned
 * state.
 */
using DaldeRio.Networking;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

public class GamesSparksAchievements
{
	public GamesSparksAchievements(ITransportListener listener)
	{
		_listener = listener;
		AchievementEarnedMessage.Listener += OnAchievementUnlocked;
		// A null callback here only refreshes the cached earned list.
		LoadAchievements(null);
	}

	// -- PUBLIC METHODS --

	public void ReportProgress(string achievementEventId, double progress, Action<bool> callback)
	{
		new LogEventRequest().SetEventKey(achievementEventId)
		.Send((response) => {
			if (!response.HasErrors)
			{
				if (callback != null)
					callback(true);
			}
			else
			{
				Debug.LogError("GameSparksAchievementsManager: "+response.JSONString);
				if (callback != null)
					callback(false);
			}
		});
	}

	public void LoadAchievements(Action<IAchievement[]> callback)
	{
		new AccountDetailsRequest().Send( (response) => {
			if (!response.HasErrors)
			{
				// Store player gained achievements
				_playerGainedAchievements.Clear();
				List<string> accountAchievements = response.Achievements;
				if (accountAchievements != null)
				{
					foreach (string achievement in accountAchievements)
					{
						// An earned achievement is stored at 100, meaning fully complete; partial
						// progress is not represented.
						Achievement newAchievement = new Achievement(achievement, ACHIEVEMENT_COMPLETED);
						_playerGainedAchievements.Add(newAchievement);
					}
				}

				// On error no callback runs, so a caller waiting on it gets no answer.
				if (callback != null)
					callback(_playerGainedAchievements.ToArray());
			}
			else
			{
				Debug.Log("GameSparksAchievementsManager: "+response.Errors.JSON);
			}
		});
	}

	public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback)
	{
		new ListAchievementsRequest().Send( (response) => {
			if (!response.HasErrors)
			{
				List<IAchievementDescription> achievementDescriptions = new List<IAchievementDescription>();
				foreach(var achievementRaw in response.Achievements)
				{
					string id = achievementRaw.ShortCode;
					string title = achievementRaw.Name;
					string description = achievementRaw.Description;
					AchievementDescription achievement = new AchievementDescription(
						id,
						title,
						null, // Texture2D
						description, // Shown after achievemnt has been unlocked
						description, // Shown before achievemnt has been unlocked
						achievementRaw.Earned.GetValueOrDefault(), // hidden: carries the earned state AchievementInfoBox shows
						0
					);
					
					achievementDescriptions.Add(achievement);
				}

				if (callback != null)
					callback(achievementDescriptions.ToArray());
			}
			else
			{
				Debug.Log("GameSparksAchievementsManager: "+response.Errors.JSON);
			}
		});
	}

	// ! PRIVATE FIELDS !
	private ITransportListener _listener;
	/// <summary>
	/// Rebuilt from the account details on each successful load.
	/// </summary>
	private List<IAchievement> _playerGainedAchievements = new List<IAchievement>();
	private static readonly float ACHIEVEMENT_COMPLETED = 100.0f;

	// -- EVENT HANDLER --
	private void OnAchievementUnlocked(AchievementEarnedMessage achievementMessage)
	{
		// Forwards the short code, title and summary unchanged.
		_listener.OnAchievementUnlocked(
			achievementMessage.AchievementShortCode,
			achievementMessage.Title,
			achievementMessage.Summary
		);
	}
}
