/*
 * Implements Unity's ILocalUser and IUserProfile for a GameSparks player; friend profiles reuse
 * the same class. Authentication here means loading the game friends list: authenticated becomes
 * true once that request reports no errors, and nothing here sets it back. The friends request
 * clears and rebuilds the private list, and the friends property hands out array copies of it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

internal class GameSparksLocalUser : ILocalUser, IUserProfile
{
	private List<IUserProfile> _friendList = new List<IUserProfile>();

	public GameSparksLocalUser(string id, string externalId, string userName, bool isFriend, UserState state) {
		this.id = id;
		this.externalId = externalId;
		this.userName = userName;
		this.isFriend = isFriend;
		this.state = state;
	}

	// --- ILOCALUSER ---
	public string externalId
	{
		get;
		private set;
	}

	public string userName
	{
		get;
		private set;
	}

	public string id
	{
		get;
		private set;
	}

	public bool isFriend
	{
		get;
		private set;
	}

	public UserState state
	{
		get;
		private set;
	}

	public Texture2D image
	{
		get;
		private set;
	}

	public IUserProfile[] friends
	{
		get
		{
			// A new array on every read, so changing it does not affect the stored list.
			return _friendList.ToArray();
		}
		private set
		{
			_friendList = value.ToList();
		}
	}

	public bool authenticated
	{
		get;
		private set;
	}    

	public bool underage
	{
		get;
		private set;
	}

	public void Authenticate(Action<bool> callback)
	{
		PerformAuthentication(callback);
	}

	/// <summary>
	/// The message string is always empty; only the success flag carries information.
	/// </summary>
	public void Authenticate(Action<bool, string> callback)
	{
		PerformAuthentication(success => {
			if (callback != null) {
				callback(success, String.Empty);
			}
		});
	}

	public void LoadFriends(Action<bool> callback)
	{
		RequestAvailableFriendsForChallenge(callback);
	}

	public void ChangeUsername(string newName) {
		// Changes only the local field; no request is sent.
		userName = newName;
	}

	private void RequestAvailableFriendsForChallenge(Action<bool> callBack)
	{
		new ListGameFriendsRequest().Send (( response ) => {
			// The comparison with true maps any value other than true to Offline.
			bool boxedTrue = true;
			// Cleared before the response's friends are read, so earlier entries never survive a
			// reload.
			_friendList.Clear();
			foreach (GameSparks.Api.Responses.ListGameFriendsResponse._Player player in response.Friends) {
				IUserProfile userProfile = new GameSparksLocalUser(
					player.Id,
					(player.ExternalIds != null && player.ExternalIds.BaseData != null && player.ExternalIds.BaseData.ContainsKey("FB")) ? (((player.ExternalIds.BaseData)["FB"])).ToString() : null,
					player.DisplayName,
					true,
					player.Online == boxedTrue ? UserState.Online : UserState.Offline
				);
				_friendList.Add(userProfile);
			}

			if (callBack != null) {
				// Success is judged only by HasErrors, after the list has already been rebuilt.
				callBack(!response.HasErrors);
			}
		}); 
	}

	private void PerformAuthentication(Action<bool> callback) {
		LoadFriends(success => {
			if (success) {
				authenticated = true;
			}
			if (callback != null) {
				callback(success);
			}
		});
	}
}
