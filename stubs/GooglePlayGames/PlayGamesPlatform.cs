// Stand-in for the Google Play Games plugin (GooglePlayGames.*): a sign-in service that is not here — sign-in answers false, nothing is reported or loaded.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : Local
    {
        static PlayGamesPlatform instance;

        static PlayGamesPlatform()
        {
            Engine.OnReset += () => instance = null;
        }

        PlayGamesPlatform()
        {
            localUser = new PlayGamesLocalUser(this);
        }

        public static PlayGamesPlatform Instance { get { return instance ?? (instance = new PlayGamesPlatform()); } }

        /// <summary>
        /// The configuration is ignored, and any existing instance is replaced by a fresh one; the
        /// plugin's InitializeInstance sets the platform up with the given configuration.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            instance = new PlayGamesPlatform();
        }

        /// <summary>Makes this platform Social.Active.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        /// <summary>
        /// Does nothing in this stub; the plugin's SignOut signs the player out.
        /// </summary>
        public void SignOut() { }

        public string GetUserImageUrl() { return null; }

        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
            LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback)
        {
            Answer(callback, new LeaderboardScoreData(leaderboardId));
        }
    }

    public class PlayGamesLocalUser : LocalUser
    {
        internal PlayGamesLocalUser(PlayGamesPlatform platform) : base(platform)
        {
        }

        /// <summary>
        /// Always answers SignInRequired with no stats, on a later frame; the plugin asks the
        /// service for the signed-in player's stats.
        /// </summary>
        public void GetStats(Action<CommonStatusCodes, PlayerStats> callback)
        {
            if (callback != null)
                StandIns.ServiceQueue.Post(() => callback(CommonStatusCodes.SignInRequired, null));
        }
    }

    public interface TokenClient
    {
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes
    {
        Success = 0,
        SignInRequired = 4
    }

    public class PlayerStats
    {
        public float SpendPercentile { get; internal set; }
    }

    /// <summary>A load's answer: no rank, no score.</summary>
    public class LeaderboardScoreData
    {
        internal LeaderboardScoreData(string leaderboardId)
        {
            PlayerScore = new Score(leaderboardId, 0, string.Empty, DateTime.MinValue, "0", 0);
        }

        public IScore PlayerScore { get; }
    }

    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public Builder EnableSavedGames() { return this; }
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation
    {
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
    }
}
