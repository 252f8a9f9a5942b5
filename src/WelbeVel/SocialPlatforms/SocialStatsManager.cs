/*
 * Keeps achievement progress and leaderboard scores on the device and mirrors them to the Unity
 * Social API. It is a lazily created singleton that SocialManager registers. It loads the
 * AchievementsCollection and LeaderboardsCollection resources, merges them with XML saved in
 * SecurePlayerPrefs and with progress fetched from the service, then pushes everything upward
 * through ForwardToService. Each progress change goes through DispatchProgress with an arithmetic
 * delegate, is validated, is reported when the user is signed in, and is written back to the saved
 * XML. Populate runs again after each successful sign-in and saves the current values before it
 * rebuilds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Range = UnityEngine.SocialPlatforms.Range;
using System.Linq;


namespace WelbeVel.SocialPlatforms {
    public class SocialStatsManager {
        private static SocialStatsManager instance;
        /// <summary>
        /// Keyed by Name and holding the same objects as the collection assets, so progress changes
        /// edit those loaded assets in memory; both dictionaries are null until Populate first
        /// runs.
        /// </summary>
        private Dictionary<string, Achievement> achievementProps;
        private Dictionary<string, LeaderboardStat> leaderboardProps;
        private bool isInit;
        private AchievementsCollection collection;
        private LeaderboardsCollection leaderboardsCollection;
        /// <summary>
        /// Stays null when the service returns no achievements, so the next LoadData asks again.
        /// </summary>
        private IAchievement[] onlineAchievements;
        /// <summary>
        /// Boards still waiting for their service score; LoadLeaderBoard takes them from the front
        /// one at a time.
        /// </summary>
        private List<LeaderboardItems> leaderboardList = new List<LeaderboardItems>();

        public static SocialStatsManager Instance {
            get {
                if (instance == null)
                    instance = new SocialStatsManager();
                return instance;
            }
        }
        /// <summary>
        /// Loads at once so stored values are usable before sign-in, and loads again through
        /// OnAuthentication after each successful sign-in.
        /// </summary>
        public static void Register() {
            SocialManager.OnAuthenticated += Instance.OnAuthentication;
            Instance.LoadData();

        }
        public void OnAuthentication(bool success) {
            if (success)
                LoadData();
        }

        public void LoadData() {
            // A missing achievements collection stops loading, while a missing leaderboard
            // collection only warns and loading goes on without boards.
            if (collection == null) {
                collection = Resources.Load<AchievementsCollection>("AchievementsCollection");
            }
            if (collection == null) {
                Debug.LogWarning("<color=red> AchievementsCollection not found. Create one and make sure it's in a resource folder (create > WelbeVel > SocialPlatforms > AchievementsCollection) </color>");
                return;
            }

            if (leaderboardsCollection == null) {
                leaderboardsCollection = Resources.Load<LeaderboardsCollection>("LeaderboardsCollection");
            }
            if (leaderboardsCollection == null) {
                Debug.LogWarning("<color=red> LeaderboardsCollection not found. Create one and make sure it's in a resource folder (create > WelbeVel > SocialPlatforms > LeaderboardsCollection) </color>");
            }

            // Service achievements are fetched once and only while signed in; Populate then runs
            // inside the callback, so it waits for the service to answer.
            if (onlineAchievements == null && Social.localUser.authenticated) {
                Social.LoadAchievements((x) => {
                    if (x.Length > 0)
                        onlineAchievements = x;
                    Populate();
                });
            }
            else {
                Populate();
            }

        }

        private void Populate() {
            // Saves the values in memory before they are rebuilt. On the first call
            // achievementProps is null, so SaveLeaderboardScore is skipped (leaderboardProps would
            // be null too) and SaveData returns early.
            if (achievementProps != null)
                SaveLeaderboardScore();
            SaveData();
            achievementProps = new Dictionary<string, Achievement>();
            leaderboardProps = new Dictionary<string, LeaderboardStat>();

            //[....] LOAD ACHIEVEMENTS
            var deserialized = Serialize.SerializeToString.XmlDeserializeFromString<Achievement[]>(SecurePlayerPrefs.GetString("AchievementStats", string.Empty));
            // With no saved XML (a new player) the collection starts from its own values.
            if ((collection != null) && (collection.Achievements != null)) {
                // Names must be unique, since Add throws on a duplicate key. A saved entry
                // restores Current, but when the service reports a percentCompleted above the
                // local Progress, Current is derived from that instead: with Goal 50 and
                // percentCompleted 40, Current becomes (int)(50 * 0.40) = 20. Service data is only
                // used for achievements that also have a saved entry.
                foreach (var saveAch in collection.Achievements) {
                    achievementProps.Add(saveAch.Name, saveAch);
                    if (deserialized != null) {
                        var onlineData = deserialized.FirstOrDefault((x) => { return x.Name == saveAch.Name; });
                        if (onlineData != null) {
                            if (onlineAchievements != null) {
                                var online = onlineAchievements.SingleOrDefault((x) => { return x.id == Singleton<SocialManager>.Instance.GetID(saveAch.Name); });
                                if (online != null && online.percentCompleted > saveAch.Progress) {
                                    saveAch.Current = (int)(saveAch.Goal * (online.percentCompleted / 100d));
                                }
                                else {
                                    saveAch.Current = onlineData.Current;
                                }
                            }
                            else {
                                saveAch.Current = onlineData.Current;
                            }
                        }
                    }
                    // Runs for every achievement, merged or not.
                    saveAch.Validate();
                }
            }

            //[....] LOAD LEADERBOARDS
            var desLeaderboard = Serialize.SerializeToString.XmlDeserializeFromString<LeaderboardStat[]>(SecurePlayerPrefs.GetString("LeaderboardStats", string.Empty));
            if (leaderboardsCollection != null) {
                foreach (var saveBoard in leaderboardsCollection.Leaderboards) {
                    // Board names must be unique here, and SingleOrDefault below throws if the
                    // saved XML holds two entries with the same name.
                    leaderboardProps.Add(saveBoard.Name, saveBoard);

                    if (desLeaderboard != null) {
                        var onlineBoard = desLeaderboard.SingleOrDefault((x) => { return x.Name == saveBoard.Name; });
                        if (onlineBoard != null) {
                            saveBoard.SetScore(onlineBoard.Score);
                        }
                    }
                }
                // Each board is queued for LoadLeaderBoard to pull its service score, but only for
                // a signed-in user.
                if (Social.localUser.authenticated) {
                    foreach (var board in leaderboardProps) {
                        LeaderboardItems items = new LeaderboardItems();
                        items.Name = board.Key;
                        items.Leaderboard = board.Value;

                        leaderboardList.Add(items);
                    }
                    LoadLeaderBoard();
                }
            }

            // Marked as initialised before forwarding so that ForwardToService does not warn.
            isInit = true;

            ForwardToService();
        }

        /// <summary>
        /// Fetches scores one board at a time. The first queued board's ID is looked up and a
        /// Google Play leaderboard is created for it. Once LoadScores succeeds, the local user's
        /// score is written into the board, the board is dequeued, and the method calls itself for
        /// the next one. A failed load or an empty ID stops the chain and leaves the rest queued.
        /// </summary>
        private void LoadLeaderBoard() {
            if (leaderboardList == null || leaderboardList.Count == 0) return;

            ILeaderboard leaderboard = null;
            ISocialPlatformProvider provider = SocialPlatformFactory.GetProviderByType(SocialPlatformFactory.SocialPlatformProviderType.GOOGLE_PLAY);
            if (provider != null) {
                leaderboard = provider.CreateLeaderboard();
            }
            else {
                UnityEngine.Debug.LogError("Social Platform Provider is null!");
            }
            if (SocialManager.Instance == null) return;
            if (leaderboard == null) return;
            leaderboard.id = SocialManager.Instance.GetID(leaderboardList[0].Leaderboard.Name);
            if (!string.IsNullOrEmpty(leaderboard.id)) {
                // Range(1, 1) asks for a single entry starting at rank 1; only localUserScore is
                // used from the result.
                leaderboard.range = new Range(1, 1);
                leaderboard.LoadScores((success) => {
                    if (success) {
                        var board = leaderboardList[0].Leaderboard;
                        board.SetScore(leaderboard.localUserScore.value);
                        leaderboardList.RemoveAt(0);
                        LoadLeaderBoard();
                    }
                });
            }
        }

        /// <summary>
        /// Writes all achievements as XML under the key that Populate reads them back from.
        /// </summary>
        private void SaveData() {
            if (achievementProps == null) return;
            Achievement[] saveData = achievementProps.Values.ToArray();

            if (saveData != null) {
                string serialized = Serialize.SerializeToString.XmlSerializeToString(saveData);
                SecurePlayerPrefs.SetString("AchievementStats", serialized);
            }
        }

        [Serializable]
        private class LeaderboardItems {
            public string Name;

            public LeaderboardStat Leaderboard;
        }

        /// <summary>
        /// Updates the local stat, sends it when signed in, then saves all boards. Needs Populate
        /// to have run first, since leaderboardProps is created there.
        /// </summary>
        public void ReportScore(string name, long score) {
            string globalID = SocialManager.Instance.GetID(name);
            if (globalID == null) {
                Debug.LogWarning("<color=pink> Leaderboard ID not found in SocialManager, make sure the name is correct and added to the system</color>");
                return;
            }
            LeaderboardStat stat;
            leaderboardProps.TryGetValue(name, out stat);
            if (stat == null) {
                Debug.LogWarning("<color=red> Leaderboard name " + name + " not found in Colection</color>");
                return;
            }
            stat.SetScore(score);

            ForwardScore(globalID, score);
            SaveLeaderboardScore();
        }
        private void SaveLeaderboardScore() {
            LeaderboardStat[] saveData = leaderboardProps.Values.ToArray();

            if (saveData != null) {
                string serialized = Serialize.SerializeToString.XmlSerializeToString(saveData);
                SecurePlayerPrefs.SetString("LeaderboardStats", serialized);
            }
        }

        /// <summary>
        /// Every progress change is written to SecurePlayerPrefs straight away.
        /// </summary>
        public void IncrementProgress(string name, int amount = 1) {
            DispatchProgress(name, amount, AddToProgress);
            SaveData();
        }

        public void DecrementProgress(string name, int amount) {
            // Passing -amount reuses addition: Current 5 with amount 2 gives 3 before Validate.
            DispatchProgress(name, -amount, AddToProgress);
            SaveData();
        }

        public void SetProgress(string name, int value) {
            DispatchProgress(name, value, OverrideProgress);
            SaveData();
        }

        /// <summary>
        /// Applies to every achievement whose Collection matches and does nothing before Populate.
        /// Each member is saved inside IncrementProgress, and everything is saved once more at the
        /// end.
        /// </summary>
        public void IncrementCollection(string collectionName, int amount = 1) {
            if (achievementProps == null) {
                return;
            }

            var achievements = achievementProps.Where((x) => { return x.Value.Collection == collectionName; });
            foreach (var achievement in achievements) {
                IncrementProgress(achievement.Value.Name, amount);
            }
            SaveData();
        }


        public void SetCollectionProgress(string collectionName, int value) {
            if (achievementProps == null) {
                return;
            }

            var achievements = achievementProps.Where((x) => { return x.Value.Collection == collectionName; });
            foreach (var achievement in achievements) {
                SetProgress(achievement.Value.Name, value);
            }
            SaveData();
        }


        public void DecrementCollection(string collectionName, int amount) {
            if (achievementProps == null) {
                return;
            }

            var achievements = achievementProps.Where((x) => { return x.Value.Collection == collectionName; });
            foreach (var achievement in achievements) {
                DecrementProgress(achievement.Value.Name, amount);
            }
            SaveData();
        }

        /// <summary>
        /// Works like UnlockAchievement for every achievement whose Collection matches, then saves.
        /// </summary>
        public void UnlockCollection(string collectionName) {
            if (achievementProps == null) {
                return;
            }

            var achievements = achievementProps.Where((x) => { return x.Value.Collection == collectionName; });
            foreach (var achievement in achievements) {
                DispatchProgress(achievement.Value.Name, int.MaxValue, OverrideProgress);
            }
            SaveData();
        }

        public void UnlockAchievement(string name) {
            // Validate brings the value down to the goal.
            DispatchProgress(name, int.MaxValue, OverrideProgress);
        }

        /// <summary>
        /// Chooses how the input combines with Current: AddToProgress with Current 3 and input 2
        /// returns 5, while OverrideProgress returns the input itself.
        /// </summary>
        private delegate int PerformCalculation(int current, int input);

        private int AddToProgress(int current, int input) {
            return current += input;
        }
        private int OverrideProgress(int current, int input) {
            return input;
        }
        private int AddZero(int current, int input) {
            return current;
        }

        /// <summary>
        /// An unknown name only logs a warning, and nothing happens before Populate creates
        /// achievementProps.
        /// </summary>
        private void DispatchProgress(string name, int progressInput, PerformCalculation arithmetic) {
            string globalID = SocialManager.Instance.GetID(name);
            if (globalID == null) {
                Debug.LogWarning("<color=pink> Achievement ID not found in SocialManager, make sure the name is correct and added to the system</color>");
                return;
            }
            if (achievementProps != null) {
                Achievement achievement;
                achievementProps.TryGetValue(name, out achievement);
                if (achievement == null) {
                    Debug.LogWarning("<color=red> Achievement name " + name + " not found in Colection</color>");
                    return;
                }

                achievement.Current = arithmetic(achievement.Current, progressInput);

                achievement.Validate();

                // Single achievements are reported only once completed, while other types report
                // their Progress on every change.
                if (achievement.ProgressType == AchievementProgressType.Single) {
                    if (achievement.Completed)
                        ForwardProgress(globalID, achievement.Progress);
                }
                else {
                    ForwardProgress(globalID, achievement.Progress);
                }

                // Logged on every change to a completed achievement, including the change that
                // completes it.
                if (achievement.Completed) {
                    Debug.LogWarning("<color=green> Achievement " + name + " Already completed</color>");
                }
            }
        }

        /// <summary>
        /// Returns 0 before Populate or for an unknown name.
        /// </summary>
        public float GetProgressRatio(string name) {
            if (achievementProps != null) {
                Achievement achievement;
                achievementProps.TryGetValue(name, out achievement);
                if (achievement == null) {
                    Debug.LogWarning("Achievement " + name + " doesn't exist ( @ SocialStatsManager.GetProgressRatio() )");
                }
                else
                    return achievement.ProgressRatio;
            }
            return 0;
        }

        /// <summary>
        /// Resets in memory only; nothing is saved or sent here.
        /// </summary>
        public void ResetProgress(string name) {
            if (achievementProps != null) {
                Achievement achievement;
                achievementProps.TryGetValue(name, out achievement);
                if (achievement == null) {
                    Debug.LogWarning("Achievement " + name + " doesn't exist ( @ SocialStatsManager.ResetProgress() )");
                }
                else
                    achievement.Reset();
            }
        }

        /// <summary>
        /// Sends nothing and returns false while signed out; name is the platform ID from GetID,
        /// not the local name.
        /// </summary>
        private bool ForwardScore(string name, long score) {
            if (Social.localUser.authenticated) {
                bool success = false;
                Social.ReportScore(score, name, (x) => { success = x; });
                return success;
            }
            return false;
        }

        private bool ForwardProgress(string name, int score) {
            if (Social.localUser.authenticated) {
                bool success = false;
                Social.ReportProgress(name, score, (x) => { success = x; });
                return success;
            }
            return false;
        }

        /// <summary>
        /// Pushes the whole local state: Single achievements only when completed, Step achievements
        /// always, and every board's score. When not yet initialised it only warns and carries on,
        /// so Populate must already have created both dictionaries.
        /// </summary>
        public void ForwardToService() {
            if (!isInit) {
                Debug.LogWarning("<color=red> SocialStatsManager not initialized yet </color>");
            }

            if (Social.localUser.authenticated) {
                foreach (var data in achievementProps) {
                    Achievement achievement = data.Value;
                    switch (achievement.ProgressType) {
                        case AchievementProgressType.Single:
                            if (achievement.Completed)
                                ForwardProgress(SocialManager.Instance.GetID(data.Key), data.Value.Progress);
                            break;
                        case AchievementProgressType.Step:
                            ForwardProgress(SocialManager.Instance.GetID(data.Key), data.Value.Progress);
                            break;
                    }
                }

                foreach (var data in leaderboardProps) {
                    ForwardScore(SocialManager.Instance.GetID(data.Key), data.Value.Score);
                }
            }
        }
    }
}
