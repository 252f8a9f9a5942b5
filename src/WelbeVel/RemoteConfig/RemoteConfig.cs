/*
 * Supplies remote-config values by starting from values cached in secure player prefs, or built-in
 * defaults, passing them to Firebase Remote Config as defaults, and fetching fresh ones. Each read
 * in OnFetched rebuilds the OnCheckKeyEnabled event. A key with a positive value then answers
 * CheckKeyEnabled by invoking the caller's callback with its value, while a zero key never calls
 * back. Requests made before the first successful fetch are queued per key and replayed after
 * every read and again when initialization completes. RemoteConfigObject wraps one key and records
 * whether it has been answered.
 */
using Firebase.RemoteConfig;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using WelbeVel;
using WelbeVel.Cloud;
using WelbeVel.RemoteConfig;
using WelbeVel.Serialize;

namespace WelbeVel.RemoteConfig
{
    public class RemoteConfig : Singleton<RemoteConfig>
    {

        /// <summary>
        /// Order matters: EmptyDefaults assigns values by position in this array, and OnFetched
        /// reads every key listed here.
        /// </summary>
        public static string[] Keys = new string[]
        {
        "houseads",
        "Old_fullscreen_offers_active",
        "interstitial_ads_enabled",
        "fullscreen_offer_cooldown",
        "halloween_enabled",
        "blackfriday",
        "cybermonday",
        "christmas",
        "After_a_battle_WON",
        "After_a_battle_LOST",
        "After_3_sessions_STARTUP",
        "HUB_returning_from_worldmap",
        "dynamic_difficulty_modifier"
        };

        private Dictionary<string, object> configData = null;

        /// <summary>
        /// Only the first callback per key is kept; later requests for the same key before
        /// initialization are not queued.
        /// </summary>
        private Dictionary<string, System.Action<object>> preInitializedRequests = new Dictionary<string, System.Action<object>>();

        public static bool Initialized = false;

        public static event EventManager.GenericDoubleDelegate<string, System.Action<object>> OnCheckKeyEnabled;

        protected override void Ini()
        {
            // Reloads the cache whenever cloud data arrives, and once now so configData exists
            // before Start.
            CloudDatabase.OnDataLoaded += DataLoaded;
            DataLoaded();
        }

        void DataLoaded()
        {
            // Stored data wins over EmptyDefaults; a missing or unreadable entry falls back to the
            // defaults.
            configData = SerializeToString.XmlDeserializeFromString<Dictionary<string, object>>(SecurePlayerPrefs.GetString("RemoteConfigSavedData", string.Empty)) ?? EmptyDefaults();
            
            //Events are always disabled
            configData["halloween_enabled"] = 0;
            configData["blackfriday"] = 0;
            configData["cybermonday"] = 0;
            configData["christmas"] = 0;
        }

        void Start()
        {
            if (configData == null)
                DataLoaded();

            // Hands Firebase the cached values as defaults, so reads before a successful fetch
            // return them.
            FirebaseRemoteConfig.SetDefaults(configData);
            Task fetchTask = FirebaseRemoteConfig.FetchAsync();
            // FetchComplete runs where the fetch completes (the frame loop), not on a thread-pool
            // thread, so what it triggers never races the game.
            fetchTask.ContinueWith(FetchComplete, TaskContinuationOptions.ExecuteSynchronously);

            // Registers handlers at once from the defaults, without saving, so CheckKeyEnabled can
            // answer before the fetch finishes.
            OnFetched();
        }

        Dictionary<string, object> EmptyDefaults()
        {
            Dictionary<string, object> defaults = new Dictionary<string, object>();
            // Values follow Keys by position: index 2 gets 1, index 3 gets 600, index 12 gets
            // 0.25f, and the other ten keys get 0.
            int i = 0;
            defaults.Add(Keys[i], 0);
            i++;
            defaults.Add(Keys[i], 0);
            i++;
            defaults.Add(Keys[i], 1);
            i++;
            defaults.Add(Keys[i], 600);
            i++;
            //Event disables
            defaults.Add(Keys[i], 0);
            i++;
            defaults.Add(Keys[i], 0);
            i++;
            defaults.Add(Keys[i], 0);
            i++;
            defaults.Add(Keys[i], 0);
            i++;
            defaults.Add(Keys[i], 0);
            i++;
            defaults.Add(Keys[i], 0);
            i++;
            defaults.Add(Keys[i], 0);
            i++;
            defaults.Add(Keys[i], 0);
            i++;
            defaults.Add(Keys[i], 0.25f);
            i++;
            return defaults;
        }

        void FetchComplete(Task fetchTask)
        {
            if (fetchTask.IsCanceled)
            {
                Debug.Log("Remote Config: Fetch canceled.");
            }
            else if (fetchTask.IsFaulted)
            {
                Debug.Log("Remote Config: Fetch encountered an error.");
            }
            else if (fetchTask.IsCompleted)
            {
                Debug.Log("Remote Config: Fetch completed successfully!");
            }

            ConfigInfo info = FirebaseRemoteConfig.Info;
            // Only a successful fetch activates the new values, rereads and saves them, and marks
            // initialization done; failure and pending states are only logged.
            switch (info.LastFetchStatus)
            {
                case LastFetchStatus.Success:
                    FirebaseRemoteConfig.ActivateFetched();
                    Debug.Log("Remote Config: Remote data loaded and ready");
                    OnFetched(true);
                    InitializeComplete();
                    break;
                case LastFetchStatus.Failure:
                    switch (info.LastFetchFailureReason)
                    {
                        case FetchFailureReason.Error:
                            Debug.Log("Remote Config: Fetch failed for unknown reason");
                            break;
                        case FetchFailureReason.Throttled:
                            Debug.Log("Remote Config: Fetch throttled until " + info.ThrottledEndTime);
                            break;
                    }
                    break;
                case LastFetchStatus.Pending:
                    Debug.Log("Remote Config: Latest Fetch call still pending.");
                    break;
            }
        }

        void OnFetched(bool save = false)
        {
            int i = Keys.Length;
            // Clearing first drops the handlers of the previous read, so each key has at most one
            // handler afterwards.
            OnCheckKeyEnabled = null;
            for (int j = 0; j < i; j++)
            {
                // An exception while reading one key skips only that key, which is then left
                // without a handler.
                try
                {
                    var configValue = FirebaseRemoteConfig.GetValue(Keys[j]);
                    // The difficulty modifier is a fraction, read by its callers as a float; every
                    // other key holds a whole number.
                    object value = Keys[j] == "dynamic_difficulty_modifier" ? (object)(float)configValue.DoubleValue : configValue.LongValue;

                    // Per-iteration copies keep each handler bound to its own key and value rather
                    // than to the loop's final ones.
                    int tempJ = j;
                    // A value of 0 leaves the key unregistered; 0.25 still registers because the
                    // test uses the double value.
                    if (configValue.DoubleValue > 0)
                    {
                        object tempValue = value;
                        OnCheckKeyEnabled += delegate (string key, System.Action<object> callback)
                        {
                            if (key == Keys[tempJ])
                                callback(tempValue);
                        };

                        Debug.Log("~Remote config~ registering: " + Keys[j]);
                    }
                    else
                    {
                        Debug.Log("~Remote config~ not registering: " + Keys[j]);
                    }

                    if (save)
                        configData[Keys[j]] = value;
                }
                catch { }
            }

            if (save)
                SecurePlayerPrefs.SetString("RemoteConfigSavedData", SerializeToString.XmlSerializeToString(configData));

            SendCallbacks();
        }

        public static void CheckKeyEnabled(string key, System.Action<object> callback)
        {
            // Before initialization the request is queued and also answered at once if the key
            // already has a handler, so the callback can fire now and again on each replay.
            if (!Initialized)
            {
                if (!Instance.preInitializedRequests.ContainsKey(key))
                    Instance.preInitializedRequests.Add(key, callback);
            }
            if (OnCheckKeyEnabled != null)
                OnCheckKeyEnabled(key, callback);
        }

        void InitializeComplete()
        {
            Initialized = true;
            SendCallbacks();
        }

        void SendCallbacks()
        {
            // Replays go through CheckKeyEnabled, which does not queue keys that are already
            // queued.
            foreach (var request in preInitializedRequests)
            {
                CheckKeyEnabled(request.Key, request.Value);
            }
        }
    }

    public class RemoteConfigKeyAttribute : PropertyAttribute
    {

    }

    [System.Serializable]
    public class RemoteConfigObject
    {
        [RemoteConfigKey]
        public string Key;

        public object ConfigValue
        {
            get
            {
                return configValue;
            }
        }

        private object configValue;

        /// <summary>
        /// -1 means never checked, 0 means checked with no answer yet, and 1 means a value arrived.
        /// </summary>
        private int disabled = -1;

        public bool IsActive
        {
            get
            {
                // True only after a callback for Key has been received.
                return disabled > 0;
            }
        }

        public bool DidCheck
        {
            get
            {
                return disabled != -1;
            }
        }

        public virtual void OnValidate(System.Action<object> callback = null, System.Action disabledCallback = null)
        {
            if (disabled == -1)
            {
                disabled = 0;
                RemoteConfig.CheckKeyEnabled(Key, (value) =>
                {
                    disabled = 1;
                    configValue = value;
                    if (callback != null)
                        callback(value);
                    Validated();
                });
                // The lambda runs synchronously when the key already has a handler; if it has not
                // run, disabledCallback fires now, though a later replay can still set the state
                // to 1.
                if (disabled == 0)
                { 
                    if (disabledCallback != null)
                        disabledCallback();
                }
                return;
            }
            // Once answered, the stored value is passed back; disabledCallback runs only when no
            // callback was given, and state 0 does nothing.
            if (disabled == 1)
            {
                if (callback != null)
                    callback(configValue);
                else if (disabledCallback != null)
                    disabledCallback();
            }
        }

        protected virtual void Validated()
        {

        }
    }
}
