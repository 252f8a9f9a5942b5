/*
 * Implements the social platform on top of one leaderboard object and one achievements object,
 * both created in the constructor. Achievement progress, descriptions and lists go to the
 * achievements object, which receives the transport's listener. Leaderboard loads set the shared
 * leaderboard's id and hand its scores to the caller. Authentication stores the given user as
 * localUser and then asks that user to authenticate.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameSparksSocialPlatform : ISocialPlatform {
    /// <summary>
    /// A single leaderboard instance is shared: CreateLeaderboard returns it and LoadScores
    /// overwrites its id, so every caller sees the same id and scores.
    /// </summary>
    private GameSparksLeaderboard _gameSparksLeaderboard;
    private GamesSparksAchievements _gameSparksAchievements;
    private GameSparksNetworkTransport _gameSparksNetworkTransport;

    public GameSparksSocialPlatform ( GameSparksNetworkTransport gameSparksNetworkTransport ) {
        _gameSparksLeaderboard = new GameSparksLeaderboard ();
        _gameSparksAchievements = new GamesSparksAchievements ( gameSparksNetworkTransport.TransportListener );
        _gameSparksNetworkTransport = gameSparksNetworkTransport;
    }

    /// <summary>
    /// Null until Authenticate is first called; it is set before the user's own Authenticate runs,
    /// so it holds that user whatever the result.
    /// </summary>
    public ILocalUser localUser { get; private set; }


    public void LoadUsers ( string [ ] userIDs, Action<IUserProfile [ ]> callback ) {
        Debug.LogWarning ( "GameSparksSocialPlatform: LoadUsers not implemented !" );
    }


    public void ReportProgress ( string achievementEventId, double progress, Action<bool> callback ) {
        _gameSparksAchievements.ReportProgress ( achievementEventId, progress, callback );
    }


    public void LoadAchievementDescriptions ( Action<IAchievementDescription [ ]> callback ) {
        _gameSparksAchievements.LoadAchievementDescriptions ( callback );
    }


    public void LoadAchievements ( Action<IAchievement [ ]> callback ) {
        _gameSparksAchievements.LoadAchievements ( callback );
    }


    public IAchievement CreateAchievement () {
        Debug.LogWarning ( "GameSparksSocialPlatform: CreateAchievement not implemented !" );
        return null;
    }


    public void ReportScore ( long score, string board, Action<bool> callback ) {
        _gameSparksLeaderboard.ReportScore ( _gameSparksNetworkTransport.GetConnectedOpponentGlobalIds (), score < 0 );
    }


    public void LoadScores ( string leaderboardID, Action<IScore [ ]> callback ) {
        _gameSparksLeaderboard.id = leaderboardID;
        // The callback receives the shared leaderboard's scores as they stand when the load
        // reports back, regardless of the success flag.
        _gameSparksLeaderboard.LoadScores ( success => {
            if(callback != null) {
                callback ( _gameSparksLeaderboard.scores );
            }
        } );
    }


    public ILeaderboard CreateLeaderboard () {
        return _gameSparksLeaderboard;
    }


    public void ShowAchievementsUI () {
        Debug.LogWarning ( "GameSparksSocialPlatform: ShowAchievementsUI not implemented !" );
    }


    public void ShowLeaderboardUI () {
        Debug.LogWarning ( "GameSparksSocialPlatform: ShowLeaderboardUI not implemented !" );
    }


    public void Authenticate ( ILocalUser user, Action<bool> callback ) {
        AuthUser ( user, callback );
    }


    public void Authenticate ( ILocalUser user, Action<bool, string> callback ) {
        // Adapts the two-argument callback: the message is always empty, and a null callback is
        // allowed.
        AuthUser ( user, success => {
            if(callback != null) {
                callback ( success, string.Empty );
            }
        } );
    }


    public void LoadFriends ( ILocalUser user, Action<bool> callback ) {
        // Passes straight to the given user, so a null user throws here.
        user.LoadFriends ( callback );
    }


    public void LoadScores ( ILeaderboard board, Action<bool> callback ) {
        
        _gameSparksLeaderboard.LoadScores ( callback );
    }


    public bool GetLoading ( ILeaderboard board ) {
        return _gameSparksLeaderboard.loading;
    }


    /// <summary>
    /// Shared by both Authenticate overloads; localUser is assigned first so it is readable while
    /// authentication runs.
    /// </summary>
    private void AuthUser ( ILocalUser user, Action<bool> callback ) {
        localUser = user;
        localUser.Authenticate ( callback );
    }
}
