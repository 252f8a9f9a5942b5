// Stand-in for the Unity engine (UnityEngine.SocialPlatforms.Local, Impl.LocalUser): the default platform; sign-in is refused, nothing is reported or loaded.
using System;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine.SocialPlatforms
{
    /// <summary>A platform with no service behind it: answers come on the next frame, all negative or empty.</summary>
    public class Local : ISocialPlatform
    {
        internal Local()
        {
            localUser = new LocalUser(this);
        }

        public ILocalUser localUser { get; protected set; }

        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { Answer(callback, new IUserProfile[0]); }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { Answer(callback, false); }
        public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { Answer(callback, new IAchievementDescription[0]); }
        public void LoadAchievements(Action<IAchievement[]> callback) { Answer(callback, new IAchievement[0]); }
        public IAchievement CreateAchievement() { return new Achievement(string.Empty, 0); }
        public void ReportScore(long score, string board, Action<bool> callback) { Answer(callback, false); }
        public void LoadScores(string leaderboardID, Action<IScore[]> callback) { Answer(callback, new IScore[0]); }
        public ILeaderboard CreateLeaderboard() { return new EmptyLeaderboard(); }
        public void ShowAchievementsUI() { }
        public void ShowLeaderboardUI() { }
        /// <summary>
        /// Sign-in always fails in this stub and the local user never becomes authenticated,
        /// whereas Unity's local platform signs in a placeholder local user and reports success.
        /// </summary>
        public void Authenticate(ILocalUser user, Action<bool> callback) { Answer(callback, false); }

        public void Authenticate(ILocalUser user, Action<bool, string> callback)
        {
            if (callback != null)
                StandIns.ServiceQueue.Post(() => callback(false, "Sign-in is not available"));
        }

        public void LoadFriends(ILocalUser user, Action<bool> callback) { Answer(callback, false); }
        public void LoadScores(ILeaderboard board, Action<bool> callback) { Answer(callback, false); }
        public bool GetLoading(ILeaderboard board) { return false; }

        /// <summary>
        /// Callbacks are posted to the service queue and run later, never inside the call, whereas
        /// Unity's local platform invokes them before returning.
        /// </summary>
        internal static void Answer<T>(Action<T> callback, T value)
        {
            if (callback != null)
                StandIns.ServiceQueue.Post(() => callback(value));
        }

        class EmptyLeaderboard : ILeaderboard
        {
            public void SetUserFilter(string[] userIDs) { }
            public void LoadScores(Action<bool> callback) { Answer(callback, false); }
            public bool loading { get { return false; } }
            public string id { get; set; }
            public UserScope userScope { get; set; }
            public Range range { get; set; }
            public TimeScope timeScope { get; set; }
            public IScore localUserScore { get; } = new Score(string.Empty, 0, string.Empty, DateTime.MinValue, "0", 0);
            public uint maxRange { get { return 0; } }
            public IScore[] scores { get; } = new IScore[0];
            public string title { get { return string.Empty; } }
        }
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    /// <summary>The local user of a Local platform: never authenticated, no friends.</summary>
    public class LocalUser : ILocalUser
    {
        readonly ISocialPlatform platform;

        internal LocalUser(ISocialPlatform platform)
        {
            this.platform = platform;
        }

        public string userName { get { return string.Empty; } }
        public string id { get { return string.Empty; } }
        public bool isFriend { get { return false; } }
        public UserState state { get { return UserState.Offline; } }
        public Texture2D image { get { return null; } }
        public IUserProfile[] friends { get { return new IUserProfile[0]; } }
        public bool authenticated { get { return false; } }
        public bool underage { get { return false; } }
        public void Authenticate(Action<bool> callback) { platform.Authenticate(this, callback); }
        public void Authenticate(Action<bool, string> callback) { platform.Authenticate(this, callback); }
        public void LoadFriends(Action<bool> callback) { platform.LoadFriends(this, callback); }
    }
}
