/*
 * Combines three social platform providers behind one interface. User, authentication and friend
 * calls go to the default provider, achievement calls go to the achievements provider, and score
 * and leaderboard calls go to the leaderboards provider. Constructing an instance registers it
 * with the factory under the CUSTOM type, and the factory keeps only the first CUSTOM provider
 * registered.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class CustomSocialPlatformProvider : ISocialPlatformProvider, ISocialPlatform{

    /// <summary>
    /// Receives user, authentication and friend-list calls and supplies localUser; none of the
    /// three fields is checked for null, so a null provider throws at the first call routed to it.
    /// </summary>
    private ISocialPlatformProvider providerDefault;
    private ISocialPlatformProvider providerLeaderboards;
    private ISocialPlatformProvider providerAchievements;

    public CustomSocialPlatformProvider(ISocialPlatformProvider providerDefault, ISocialPlatformProvider providerLeaderboards, ISocialPlatformProvider providerAchievements)
    {
        this.providerDefault = providerDefault;
        this.providerLeaderboards = providerLeaderboards;
        this.providerAchievements = providerAchievements;

        // Registration happens inside the constructor; if a CUSTOM provider is already registered,
        // the factory does not store this instance.
        SocialPlatformFactory.RegisterProvider (this);
    }


    /// <summary>
    /// Fixed key that RegisterProvider uses to store this instance.
    /// </summary>
    public SocialPlatformFactory.SocialPlatformProviderType GetProviderType()
    {
        return SocialPlatformFactory.SocialPlatformProviderType.CUSTOM;
    }

    public ILocalUser localUser{
        get { return providerDefault.localUser; }
    }

    public void LoadUsers(string[] userIDs, System.Action<IUserProfile[]> callback)
    {
        providerDefault.LoadUsers (userIDs, callback);
    }

    public void ReportProgress(string achievementID, double progress, System.Action<bool> callback)
    {
        providerAchievements.ReportProgress (achievementID, progress, callback);
    }

    public void LoadAchievementDescriptions(System.Action<IAchievementDescription[]> callback)
    {
        providerAchievements.LoadAchievementDescriptions (callback);
    }

    public void LoadAchievements(System.Action<IAchievement[]> callback)
    {
        providerAchievements.LoadAchievements (callback);
    }

    public IAchievement CreateAchievement()
    {
        return providerAchievements.CreateAchievement ();
    }

    public void ReportScore(long score, string board, System.Action<bool> callback)
    {
        providerLeaderboards.ReportScore (score, board, callback);
    }

    public void LoadScores(string leaderboardID, System.Action<IScore[]> callback)
    {
        providerLeaderboards.LoadScores (leaderboardID, callback);
    }

    public ILeaderboard CreateLeaderboard()
    {
        return providerLeaderboards.CreateLeaderboard ();
    }

    public void ShowAchievementsUI()
    {
        providerAchievements.ShowAchievementsUI ();
    }

    public void ShowLeaderboardUI()
    {
        providerLeaderboards.ShowLeaderboardUI ();
    }

    /// <summary>
    /// Both Authenticate overloads go to the default provider, so the leaderboard and achievement
    /// providers are never asked to sign in through this class.
    /// </summary>
    public void Authenticate(ILocalUser user, System.Action<bool> callback)
    {
        providerDefault.Authenticate (user, callback);
    }

    public void Authenticate(ILocalUser user, System.Action<bool,string> callback)
    {
        providerDefault.Authenticate (user, callback);
    }

    public void LoadFriends(ILocalUser user, System.Action<bool> callback)
    {
        providerDefault.LoadFriends (user, callback);
    }

    public void LoadScores(ILeaderboard board, System.Action<bool> callback)
    {
        providerLeaderboards.LoadScores (board, callback);
    }

    public bool GetLoading(ILeaderboard board)
    {
        return providerLeaderboards.GetLoading (board);
    }
}
