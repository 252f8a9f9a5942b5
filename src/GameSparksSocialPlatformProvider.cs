/*
 * Wraps a single social platform built from the given network transport and exposes it as a
 * provider registered under the GAMESPARKS type. Each interface member passes its arguments
 * unchanged to that inner platform and returns its result, so behaviour, including callbacks and
 * null handling, is the inner platform's. The factory keeps only the first GAMESPARKS provider
 * registered.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameSparksSocialPlatformProvider : ISocialPlatformProvider, ISocialPlatform {
    /// <summary>
    /// Created in the constructor and never replaced, so every call on this provider reaches the
    /// same inner platform and its shared leaderboard.
    /// </summary>
    private GameSparksSocialPlatform _gameSparksSocialPlatform;

    public GameSparksSocialPlatformProvider (GameSparksNetworkTransport networkTransport) {
        _gameSparksSocialPlatform = new GameSparksSocialPlatform (networkTransport);
        // Registration comes after the inner platform is built, so a provider found through the
        // factory already has it.
        SocialPlatformFactory.RegisterProvider(this);
    }


    /// <summary>
    /// Reads through on each access, so it reflects the user last passed to Authenticate, or null
    /// before that.
    /// </summary>
    public ILocalUser localUser {
        get {
            return _gameSparksSocialPlatform.localUser;
        }
    }


    /// <summary>
    /// Key that RegisterProvider and GetProviderByType use to find this provider.
    /// </summary>
    public SocialPlatformFactory.SocialPlatformProviderType GetProviderType()
    {
        return SocialPlatformFactory.SocialPlatformProviderType.GAMESPARKS;
    }


    public void LoadUsers ( string [ ] userIDs, System.Action<IUserProfile [ ]> callback ) {
        _gameSparksSocialPlatform.LoadUsers ( userIDs, callback );
    }


    public void ReportProgress ( string achievementID, double progress, System.Action<bool> callback ) {
        _gameSparksSocialPlatform.ReportProgress ( achievementID, progress, callback );
    }


    public void LoadAchievementDescriptions ( System.Action<IAchievementDescription [ ]> callback ) {
        _gameSparksSocialPlatform.LoadAchievementDescriptions ( callback );
    }


    public void LoadAchievements ( System.Action<IAchievement [ ]> callback ) {
        _gameSparksSocialPlatform.LoadAchievements ( callback );
    }


    public IAchievement CreateAchievement () {
        return _gameSparksSocialPlatform.CreateAchievement ();
    }


    public void ReportScore ( long score, string board, System.Action<bool> callback ) {
        _gameSparksSocialPlatform.ReportScore ( score, board, callback );
    }


    public void LoadScores ( string leaderboardID, System.Action<IScore [ ]> callback ) {
        _gameSparksSocialPlatform.LoadScores ( leaderboardID, callback );
    }


    public ILeaderboard CreateLeaderboard () {
        return _gameSparksSocialPlatform.CreateLeaderboard ();
    }


    public void ShowAchievementsUI () {
        _gameSparksSocialPlatform.ShowAchievementsUI ();
    }


    public void ShowLeaderboardUI () {
        _gameSparksSocialPlatform.ShowLeaderboardUI ();
    }


    public void Authenticate ( ILocalUser user, System.Action<bool> callback ) {
        _gameSparksSocialPlatform.Authenticate ( user, callback );
    }


    public void Authenticate ( ILocalUser user, System.Action<bool, string> callback ) {
        _gameSparksSocialPlatform.Authenticate ( user, callback );
    }


    public void LoadFriends ( ILocalUser user, System.Action<bool> callback ) {
        _gameSparksSocialPlatform.LoadFriends ( user, callback );
    }


    public void LoadScores ( ILeaderboard board, System.Action<bool> callback ) {
        _gameSparksSocialPlatform.LoadScores ( board, callback );
    }


    public bool GetLoading ( ILeaderboard board ) {
        return _gameSparksSocialPlatform.GetLoading ( board );
    }
}
