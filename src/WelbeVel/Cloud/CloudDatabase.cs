using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine.Events;
using UnityEngine;

namespace WelbeVel.Cloud
{
    public class CloudDatabase : Singleton<CloudDatabase>
    {
        public GameObject CloudSavingDisabledWarning;
        public GameObject Saving;

        protected SaveInfo currentData = null;
        private IPlatformCloud _cloudData = null;

        public static Action<bool> DataSaved;

        //has saved successfully?
        protected bool savedSuccess = false;

        private bool _initialized = false;
        private static bool _saving = false;

        private static bool _hasLoaded = false;

        private bool loadComplete = false;

        private static bool loading = false;
        private static float loadTime = 0f;

        public CloudDatabase() { }

        public bool HasLoaded
        {
            get
            {
                return (currentData != null);
            }
        }

        protected IPlatformCloud cloudData
        {
            get
            {
                // The platform cloud is created lazily, so callers reach a store even before Ini
                // has run.
                if (_cloudData == null)
                    _cloudData = new AndroidCloudSaving();

                return _cloudData;
            }
            set
            {
                _cloudData = value;
            }
        }

        ~CloudDatabase()
        {
            currentData = null;
        }

        protected override void Ini()
        {
            cloudData = new AndroidCloudSaving();

            _initialized = true;
        }

        public static void OverrideCurrentSaveData(string name, Action<bool> dataLoaded = null)
        {
            var oldSaveInfo = Instance.currentData;
            // The current play time is captured before loading, so a load that replaces
            // currentData does not lose it.
            var TotalTimePlayed = Instance.currentData.TotalTimePlayed;

            Debug.Log("Override current save called");
            Instance.cloudData.Load(name, (SaveInfo cloudSaveInfo) =>
            {
                if (cloudSaveInfo != null)
                {
                    Instance.currentData = cloudSaveInfo;

                    // The result is the loaded save's time plus the old time. For example, a
                    // loaded time of 3h and an old time of 2h give 5h.
                    Instance.currentData.TotalTimePlayed = cloudSaveInfo.TotalTimePlayed;
                    Instance.currentData.TotalTimePlayed += TotalTimePlayed;

                    // Save adds realtimeSinceStartup again and bumps Count, and it does nothing
                    // while another save is running or before a load has succeeded.
                    Save();

                    if (OnDataLoaded != null)
                        OnDataLoaded();

                    if (dataLoaded != null)
                        dataLoaded(true);
                }
                else
                {
                    if (dataLoaded != null)
                        dataLoaded(false);
                }
            });
        }

        public static void CheckForNewSaveData(Action<string> callBack)
        {
            bool foundNewSave = false;
            
            string saveName = string.Empty;
            // Starts at zero, so only saves with more time than the current data and more than any
            // earlier candidate qualify.
            TimeSpan bestTotalTimePlayed = new TimeSpan();
            Instance.cloudData.GetAvailableSaves((List<SaveMeta> availableSaves) =>
            {
                foreach (var save in availableSaves)
                {
                    // If cloud data is better than current data then restore

                    if (save.TotalPlayedTime > Instance.currentData.TotalTimePlayed)
                    {
                        if (save.TotalPlayedTime > bestTotalTimePlayed)
                        {
                            foundNewSave = true;
                            saveName = save.Name;
                            bestTotalTimePlayed = save.TotalPlayedTime;
                        }
                    }
                }

                // The callback fires once the available saves have been checked.
                if (foundNewSave && callBack != null)
                    callBack(saveName);
            });

        }

        /// <summary>
        /// If saving return true.
        /// </summary>
        public static bool IsSaving
        {
            get
            {
                return _saving;
            }
        }

        /// <summary>
        /// Saves the game data to the cloud provider.
        /// </summary>
        public static void Save(Action<bool> Saved = null)
        {
            if (Instance == null || !Instance._initialized)
            {
                Debug.LogError("Cloud database instance is null");
                return;
            }

            if (Instance.currentData == null)
            {
                Debug.LogWarning("Current data is empty, call the Load() function first?");
                if (Saved != null)
                    Saved(false);
                return;
            }

            // Saving is blocked until an authenticated load has finished, so empty data cannot
            // overwrite a cloud save; the caller is told that nothing was saved.
            if (_saving || !_hasLoaded)
            {
                if (Saved != null)
                    Saved(false);
                return;
            }

            _saving = true;

            SaveInfo dataToSave = Instance.currentData;

            // The seconds since app start are added on every save, so two saves in one session
            // count that time twice.
            dataToSave.TotalTimePlayed += TimeSpan.FromSeconds(Time.realtimeSinceStartup);
            dataToSave.DeviceIdentifier = vg_interstitial.UniqueIdentifier;
            dataToSave.Count += 1;

            // Callbacks accumulate on the static event until the next completion, which invokes
            // all of them once and then clears them.
            if (Saved != null)
                DataSaved += Saved;


            if (Instance.Saving != null)
                Instance.Saving.SetActive(true);

            // This return leaves _saving true and the indicator shown, which blocks every later
            // save.
            if (Instance.cloudData == null)
            {
                Debug.LogError("Cloud data is null!");
                return;
            }

            // The save slot is keyed by the device identifier, so each device writes its own slot.
            Instance.cloudData.Save(vg_interstitial.UniqueIdentifier, dataToSave, delegate (bool Success)
            {
                Instance.savedSuccess = Success;

                Instance.OnDataSaved();

                if (Instance.Saving != null)
                    Instance.Saving.SetActive(false);

                _saving = false;

                Debug.Log(("===================Saved data to cloud " + Success + "===================="));
            });
        }

        /// <summary>
        /// If data has saved successfully, this gets called.
        /// </summary>
        protected void OnDataSaved()
        {
            if (DataSaved != null)
            {
                DataSaved(savedSuccess);
                DataSaved = null;
            }
        }

        public bool LoadComplete
        {
            get { return loadComplete; }
        }

        /// <summary>
        /// Loads the cloud data to the current save session
        /// </summary>
        public static void Load(bool loadOnlyCloud = false)
        {
            if (_saving)
                return;

            // A load in progress blocks new loads for 10 seconds of game time; after that a new
            // load may start even if the old one has not finished.
            if (loading && (loadTime + 10) > Time.time)
                return;

            loading = true;
            loadTime = Time.time;

            if(Instance.Saving != null)
                Instance.Saving.SetActive(true);
            
            if (string.IsNullOrEmpty(vg_interstitial.UniqueIdentifier))
            {
                Debug.Log("vg_interstitial UniqueIdentfier has not been set yet!");
                // The handler is added on every call and the load still continues below with an
                // empty identifier.
                vg_interstitial.OnUniqueIdentifierSet += () => Load();

            }
            

            // Without authentication OnDataLoaded fires right away and the load is abandoned.
            if (!UnityEngine.Social.localUser.authenticated)
            {
                Debug.Log("Social user not authenticated, aborting Cloud load");

                loading = false;
                if (Instance.Saving != null)
                    Instance.Saving.SetActive(false);

                if (OnDataLoaded != null)
                    OnDataLoaded();
                return;
            }
            Debug.Log("Database Load called");

            Instance.cloudData.Load(vg_interstitial.UniqueIdentifier, (SaveInfo cloudSaveInfo) =>
            {
                Debug.Log("Database Load executed");

                // A null result keeps the current data as it is.
                if (cloudSaveInfo != null)
                    Instance.currentData = cloudSaveInfo;
                Instance.loadComplete = (cloudSaveInfo != null);

                if (OnDataLoaded != null)
                    OnDataLoaded();

                if (Instance.Saving != null)
                    Instance.Saving.SetActive(false);

                bool authenticated = UnityEngine.Social.localUser.authenticated;

                // _hasLoaded is set only when authenticated, and it gates Save.
                if (authenticated)
                    _hasLoaded = true;

                loading = false;
                Debug.Log(("=================== On Cloud Data Loaded: " + (cloudSaveInfo != null) + " and localUsers authenticated: " + (authenticated) + "  ===================="));
            });
        }

        /// <summary>
        /// Gets the time played in seconds of the current slot.
        /// </summary>
        /// <returns>The time played in seconds, or -1 if no data is loaded.</returns>
        public static double GetTimePlayedInSeconds()
        {
            if (Instance.currentData != null)
                return Instance.currentData.TotalTimePlayed.TotalSeconds;

            return -1;
        }

        public static void SetTimePlayed(double seconds)
        {
            Instance.currentData.TotalTimePlayed = TimeSpan.FromSeconds(seconds);
        }

        protected virtual bool ComparePlayTimeWithLocalData(SaveInfo remote, SaveInfo local, out SaveInfo upToDateData)
        {
            List<SaveInfo> infos = new List<SaveInfo>();
            infos.Add(remote);
            infos.Add(local);
            infos.Add(currentData);

            SaveInfo bestInfo = null;
            TimeSpan bestTimeStamp = new TimeSpan();

            int bestInfoIndex = -1;

            for (int i = 0; i < infos.Count; i++)
            {
                if (infos[i] == null)
                    continue;

                if (infos[i].TotalTimePlayed > bestTimeStamp)
                {
                    bestTimeStamp = infos[i].TotalTimePlayed;
                    bestInfo = infos[i];
                    bestInfoIndex = i;
                }
            }


            if (bestInfo == null)
                upToDateData = new SaveInfo();
            else
                upToDateData = bestInfo;

            // Returns true whenever the best candidate is not the remote one, including when none
            // exist, which gives index -1.
            return (bestInfoIndex != 0);
        }

        public static void DeleteKey(string key)
        {
            if (Instance.currentData != null)
                Instance.currentData.Savedata.Remove(key);
        }

        public static void DeleteGameData(Action<bool> deleted = null)
        {
            if (Instance.currentData != null)
                Instance.currentData.Savedata.Clear();
            else
                Instance.currentData = new SaveInfo();

            if (Instance.cloudData != null)
                Instance.cloudData.Delete(vg_interstitial.UniqueIdentifier, (bool succeeded) =>
                {
                    Debug.Log("Deleted save data: " + succeeded);

                    if (deleted != null)
                        deleted(succeeded);
                });
            else
            {
                if (deleted != null)
                    deleted(false);
            }
        }

        public static Action OnDataLoaded = null;

        public static void GetAvailableSaves(Action<List<SaveMeta>> availableSaves)
        {
            if (Instance.cloudData != null)
                Instance.cloudData.GetAvailableSaves(availableSaves);
            else
            {
                if (availableSaves != null)
                    availableSaves(new List<SaveMeta>());
            }
        }

#region Set CloudData methods

        /// <summary>
        /// Sets a float with name 'key' and value 'value' for the current slot.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SetFloat(string key, float value)
        {
            SetData(key, BitConverter.GetBytes(value), DataType.Float);
        }

        /// <summary>
        /// Sets a long with name 'key' and value 'value' for the current slot.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SetLong(string key, long value)
        {
            // The long is stored as 8 bytes under the Int type, so GetInt reads just the first 4
            // bytes of it, and GetLong on a value stored with SetInt throws, which returns the
            // default.
            SetData(key, BitConverter.GetBytes(value), DataType.Int);
        }

        /// <summary>
        /// Sets a int with name 'key' and value 'value' for the current slot.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SetInt(string key, int value)
        {
            SetData(key, BitConverter.GetBytes(value), DataType.Int);
        }

        /// <summary>
        /// Sets a string with name 'key' and value 'value' for the current slot.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SetString(string key, string value)
        {
            // ASCII turns every non-ASCII character into '?', so such strings do not round-trip.
            SetData(key, Encoding.ASCII.GetBytes(value ?? string.Empty), DataType.String);
        }

        /// <summary>
        /// Sets an object with name 'key' and value 'value' for the current slot.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SetObject(string key, object value)
        {
            SetData(key, WelbeVel.Serialize.SerializeHelper.ObjectToByteArray(value), DataType.Object);
        }

        /// <summary>
        /// Sets a bool with name 'key' and value 'value' for the current slot.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SetBool(string key, bool value)
        {
            SetData(key, new byte[] { Convert.ToByte(value) }, DataType.Boolean);
        }

        /// <summary>
        /// Sets a byte array with name 'key' and value 'value' for the current slot.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SetByteArray(string key, byte[] value)
        {
            SetData(key, value, DataType.ByteArray);
        }

        /// <summary>
        /// Sets a data type with name 'key' and value 'value' for the current slot.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="DataType"></param>
        protected static void SetData(string key, byte[] Value, DataType DataType)
        {
            // Writing before any load creates a fresh SaveInfo, and a later Load replaces it.
            if (Instance.currentData == null)
            {
                Instance.currentData = new SaveInfo();
            }

            if (Instance.currentData.Savedata == null)
            {
                Instance.currentData.Savedata = new Dictionary<string, DataInfo>();
            }

            //when key already exists
            if (Instance.currentData.Savedata.ContainsKey(key))
            {
                // The entry is changed in place; this persists only if DataInfo is a reference
                // type.
                DataInfo di = Instance.currentData.Savedata[key];
                di.DataType = DataType;
                di.value = Value;
            }
            else
            {
                DataInfo di = new DataInfo();
                di.value = Value;
                di.DataType = DataType;
                Instance.currentData.Savedata.Add(key, di);
            }
        }

#endregion

#region Get Methods

        /// <summary>
        /// Returns an object from the passed key. Returns null if key does not exists or is a 
        /// different type.
        /// </summary>
        /// <param name="key">The key to retrieve an object from.</param>
        public static object GetObject(string key)
        {
            try
            {
                if (Instance.currentData.Savedata.ContainsKey(key))
                {
                    DataInfo di = Instance.currentData.Savedata[key];

                    // A key stored under a different type returns null instead of failing.
                    if (di.DataType == DataType.Object)
                        return WelbeVel.Serialize.SerializeHelper.ByteArrayToObject(di.value);
                }
            }
            catch
            {
                return null;
            }
            return null;
        }

        public static T GetObject<T>(string key) where T : class
        {
            // The cast throws InvalidCastException if the stored object is not a T.
            return (T)GetObject(key);
        }

        /// <summary>
        /// Returns a float from the passed key. If key does not exists or is a 
        /// different type it returns the defualtValue.
        /// </summary>
        /// <param name="key">The key to retrieve a float from.</param>
        /// <param name="defaultValue">The default float that gets returned if it's not found.</param>
        public static float GetFloat(string key, float defaultValue)
        {
            try
            {
                DataInfo di;
                if (Instance.currentData.Savedata.TryGetValue(key, out di))
                {
                    if (di.DataType == DataType.Float)
                        return BitConverter.ToSingle(di.value, 0);
                }
            }
            catch
            {
                return defaultValue;
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns a long from the passed key. If key does not exists or is a 
        /// different type it returns the defualtValue.
        /// </summary>
        /// <param name="key">The key to retrieve a long from.</param>
        /// <param name="defaultValue">The default long that gets returned if it's not found.</param>
        public static long GetLong(string key, long defaultValue)
        {
            try
            {
                DataInfo di;
                if (Instance.currentData.Savedata.TryGetValue(key, out di))
                {
                    if (di.DataType == DataType.Int)
                        return BitConverter.ToInt64(di.value, 0);

                }
            }
            catch
            {
                return defaultValue;
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns a int from the passed key. If key does not exists or is a 
        /// different type it returns the defualtValue.
        /// </summary>
        /// <param name="key">The key to retrieve a int from.</param>
        /// <param name="defaultValue">The default int that gets returned if it's not found.</param>
        public static int GetInt(string key, int defaultValue, bool debug = false)
        {
            try
            {
                DataInfo di;
                if (Instance.currentData.Savedata.TryGetValue(key, out di))
                {
                    if (di.DataType == DataType.Int)
                    {
                        if (debug)
                            Debug.Log("Returning: " + key + " with value: " + BitConverter.ToInt32(di.value, 0));

                        return BitConverter.ToInt32(di.value, 0);
                    }
                }
            }
            catch
            {
                if (debug)
                    Debug.Log("Cannot find: " + key + ", setting to defaultvalue: " + defaultValue);

                return defaultValue;
            }

            if (debug)
                Debug.Log("Cannot find: " + key + ", setting to defaultvalue: " + defaultValue);

            return defaultValue;
        }

        /// <summary>
        /// Returns a string from the passed key. If key does not exists or is a 
        /// different type it returns the defualtValue.
        /// </summary>
        /// <param name="key">The key to retrieve a string from.</param>
        /// <param name="defaultValue">The default string that gets returned if it's not found.</param>
        public static string GetString(string key, string defaultValue)
        {
            try
            {
                DataInfo di;
                if (Instance.currentData.Savedata.TryGetValue(key, out di))
                {
                    if (di.DataType == DataType.String)
                        return Encoding.ASCII.GetString(di.value);
                }
            }
            catch
            {
                return defaultValue;
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns a bool from the passed key. If key does not exists or is a 
        /// different type it returns the defualtValue.
        /// </summary>
        /// <param name="key">The key to retrieve a bool from.</param>
        /// <param name="defaultValue">The default bool that gets returned if it's not found.</param>
        public static bool GetBool(string key, bool defaultValue = false)
        {
            try
            {
                DataInfo di;
                if (Instance.currentData.Savedata.TryGetValue(key, out di))
                {
                    if (di.DataType == DataType.Boolean)
                        return Convert.ToBoolean(di.value[0]);
                }
            }
            catch
            {
                return defaultValue;
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns a byte array from the passed key. If key does not exists or is a 
        /// different type it returns null.
        /// </summary>
        /// <param name="key">The key to retrieve a byte array from.</param>
        public static byte[] GetByteArray(string key)
        {
            // There is no try block here, unlike the other getters, so a null currentData or
            // Savedata throws to the caller.
            DataInfo di;
            if (Instance.currentData.Savedata.TryGetValue(key, out di))
            {
                if (di.DataType == DataType.ByteArray)
                    return di.value;
            }
            return null;
        }

#endregion
        /// <summary>
        /// Clear the data with the assigned key from the current slot.
        /// </summary>
        public static bool Clear(string key)
        {
            // currentData itself is not null-checked, so calling this before any data exists
            // throws.
            if (Instance.currentData.Savedata != null)
                return Instance.currentData.Savedata.Remove(key);

            return false;
        }

        /// <summary>
        /// Clears the data of the current slot.
        /// </summary>
        public static void ClearAll()
        {
            if (Instance.currentData.Savedata != null)
                Instance.currentData.Savedata.Clear();
        }

        /// <summary>
        /// Returns true if the assigned key exists in the current slot.
        /// </summary>
        public static bool ContainsKey(string key)
        {
            if (Instance.currentData.Savedata != null)
                return Instance.currentData.Savedata.ContainsKey(key);

            return false;
        }
    }


}
