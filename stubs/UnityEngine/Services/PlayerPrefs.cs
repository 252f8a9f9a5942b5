// Stand-in for the Unity engine (UnityEngine.PlayerPrefs): values kept in PlayerPrefs.json under Application.persistentDataPath, written on every change.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static readonly object sync = new object();
        static Dictionary<string, object> values;
        static string loadedFile;

        static PlayerPrefs()
        {
            Engine.OnReset += ReloadFromDisk;
        }

        static string FilePath
        {
            // Unity keeps these values in the platform's own store (on Android, the app's shared
            // preferences), not in a JSON file in the data folder.
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        // Host hook: forget the values in memory; the next call re-reads the file (it is also re-read
        // whenever persistentDataPath changes, and on Engine.Reset).
        public static void ReloadFromDisk()
        {
            lock (sync)
            {
                values = null;
                loadedFile = null;
            }
        }

        static Dictionary<string, object> Data()
        {
            string file = FilePath;
            if (values != null && file == loadedFile)
            {
                return values;
            }
            values = new Dictionary<string, object>();
            loadedFile = file;
            if (File.Exists(file))
            {
                try
                {
                    foreach (KeyValuePair<string, JToken> p in JObject.Parse(File.ReadAllText(file)))
                    {
                        JToken t = p.Value;
                        if (t.Type == JTokenType.Integer)
                        {
                            values[p.Key] = (int)t;
                        }
                        else if (t.Type == JTokenType.Float)
                        {
                            values[p.Key] = (float)t;
                        }
                        else if (t.Type == JTokenType.String)
                        {
                            values[p.Key] = (string)t;
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("PlayerPrefs: cannot read " + file + ": " + e.Message);
                }
            }
            return values;
        }

        static void Write()
        {
            string file = FilePath;
            string tmp = file + ".tmp";
            File.WriteAllText(tmp, JsonConvert.SerializeObject(Data(), Formatting.Indented));
            File.Move(tmp, file, true);
        }

        static void Set(string key, object value)
        {
            lock (sync)
            {
                Data()[key] = value;
                // Each set writes the whole file at once, while Unity keeps changes in memory
                // until Save or application quit.
                Write();
            }
        }

        static T Get<T>(string key, T defaultValue)
        {
            lock (sync)
            {
                object v;
                return Data().TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
            }
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? string.Empty);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Get(key, defaultValue);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return Get(key, defaultValue);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, defaultValue);
        }

        public static bool HasKey(string key)
        {
            lock (sync)
            {
                return Data().ContainsKey(key);
            }
        }

        public static void DeleteKey(string key)
        {
            lock (sync)
            {
                if (Data().Remove(key))
                {
                    Write();
                }
            }
        }

        public static void DeleteAll()
        {
            lock (sync)
            {
                Data().Clear();
                Write();
            }
        }

        public static void Save()
        {
            lock (sync)
            {
                Write();
            }
        }
    }
}
