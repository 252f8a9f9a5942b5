// Stand-in for Firebase Remote Config (Firebase.RemoteConfig): answers the defaults the game sets; a fetch completes a frame later, successfully, with nothing new.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using StandIns;
using UnityEngine;

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus
    {
        Success,
        Failure,
        Pending
    }

    public enum FetchFailureReason
    {
        Invalid,
        Throttled,
        Error
    }

    public sealed class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; }
        public FetchFailureReason LastFetchFailureReason { get; internal set; }
        public DateTime ThrottledEndTime { get; internal set; }
    }

    public struct ConfigValue
    {
        private readonly string text;

        internal ConfigValue(string text)
        {
            this.text = text;
        }

        // An absent key answers 0; text that is not a number of the asked kind throws, as the SDK's conversion does.
        public long LongValue
        {
            get { return string.IsNullOrEmpty(text) ? 0 : long.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture); }
        }

        public double DoubleValue
        {
            get { return string.IsNullOrEmpty(text) ? 0 : double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture); }
        }
    }

    public static class FirebaseRemoteConfig
    {
        // Callers may come from a thread-pool continuation (RemoteConfig.FetchComplete).
        private static readonly object gate = new object();
        private static readonly Dictionary<string, string> defaults = new Dictionary<string, string>();
        private static ConfigInfo info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Pending };

        static FirebaseRemoteConfig()
        {
            Engine.OnReset += () =>
            {
                lock (gate)
                {
                    defaults.Clear();
                    info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Pending };
                }
            };
        }

        public static ConfigInfo Info
        {
            get
            {
                lock (gate)
                {
                    return info;
                }
            }
        }

        public static void SetDefaults(IDictionary<string, object> values)
        {
            lock (gate)
            {
                defaults.Clear();
                foreach (KeyValuePair<string, object> pair in values)
                {
                    defaults[pair.Key] = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                }
            }
        }

        public static ConfigValue GetValue(string key)
        {
            lock (gate)
            {
                string text;
                return new ConfigValue(key != null && defaults.TryGetValue(key, out text) ? text : null);
            }
        }

        /// <summary>
        /// Unlike the SDK, which asks the Remote Config service, this fetch never fails or
        /// throttles. It only marks the fetch a success when the queue runs on the next frame, and
        /// no values change.
        /// </summary>
        public static Task FetchAsync()
        {
            var fetch = new TaskCompletionSource<bool>();
            ServiceQueue.Post(() =>
            {
                lock (gate)
                {
                    info = new ConfigInfo { LastFetchStatus = LastFetchStatus.Success };
                }
                fetch.TrySetResult(true);
            });
            return fetch.Task;
        }

        // Nothing new was fetched, so nothing changes.
        public static bool ActivateFetched()
        {
            return false;
        }
    }
}
