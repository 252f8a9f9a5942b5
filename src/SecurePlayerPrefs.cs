using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using WelbeVel.Cloud;

/// <summary>
/// The game's save store: typed values by key, kept in one checksummed entry of PlayerPrefs and
/// written there by Save. It is the front end of CloudDatabase: Save also hands every value to
/// CloudDatabase and saves it to the platform cloud, Load loads the cloud, and its data event is
/// passed on. Recorded purchases survive DeleteAll.
/// </summary>
public static class SecurePlayerPrefs
{
    private const string StoreKey = "SecurePlayerPrefs";
    private const string CheckKey = "SecurePlayerPrefs.Check";
    private const string Salt = "WelbeVel.SecurePlayerPrefs/";

    public static event Action OnDataLoaded;
    public static event Action OnDeleteAllSaveData;

    private class Store
    {
        public Dictionary<string, int> Ints = new Dictionary<string, int>();
        public Dictionary<string, float> Floats = new Dictionary<string, float>();
        public Dictionary<string, string> Strings = new Dictionary<string, string>();
        public List<string> Purchases = new List<string>();
    }

    private static Store store;

    static SecurePlayerPrefs()
    {
        // A restart of the engine drops what was never saved; the next call reads PlayerPrefs again.
        Engine.OnReset += () => store = null;
    }

    private static Store Data
    {
        get
        {
            EnsureLoaded();
            return store;
        }
    }

    private static void EnsureLoaded()
    {
        if (store == null)
        {
            store = Read();
        }
    }

    public static void Init()
    {
        HookCloud();
        EnsureLoaded();
    }

    /// <summary>
    /// Makes sure the local values are loaded, then loads the cloud save; OnDataLoaded follows when
    /// CloudDatabase reports its data.
    /// </summary>
    public static void Load(bool loadOnlyCloud)
    {
        HookCloud();
        if (!loadOnlyCloud)
        {
            EnsureLoaded();
        }
        CloudDatabase.Load(loadOnlyCloud);
    }

    public static void Save()
    {
        Write();
        foreach (KeyValuePair<string, int> p in Data.Ints)
        {
            CloudDatabase.SetInt(p.Key, p.Value);
        }
        foreach (KeyValuePair<string, float> p in Data.Floats)
        {
            CloudDatabase.SetFloat(p.Key, p.Value);
        }
        foreach (KeyValuePair<string, string> p in Data.Strings)
        {
            CloudDatabase.SetString(p.Key, p.Value);
        }
        CloudDatabase.Save();
    }

    /// <summary>
    /// Clears every value but the recorded purchases, locally and in the cloud, and saves at once.
    /// </summary>
    public static void DeleteAll()
    {
        Data.Ints.Clear();
        Data.Floats.Clear();
        Data.Strings.Clear();
        Write();
        CloudDatabase.DeleteGameData();
        if (OnDeleteAllSaveData != null)
        {
            OnDeleteAllSaveData();
        }
    }

    public static void SetPurchase(string productId)
    {
        if (!Data.Purchases.Contains(productId))
        {
            Data.Purchases.Add(productId);
            Write();
        }
    }

    public static bool IsPurchased(string productId)
    {
        return Data.Purchases.Contains(productId);
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        int value;
        return Data.Ints.TryGetValue(key, out value) ? value : defaultValue;
    }

    public static float GetFloat(string key, float defaultValue = 0f)
    {
        float value;
        return Data.Floats.TryGetValue(key, out value) ? value : defaultValue;
    }

    public static string GetString(string key, string defaultValue = "")
    {
        string value;
        return Data.Strings.TryGetValue(key, out value) ? value : defaultValue;
    }

    // A key holds one type at a time, as in CloudDatabase.
    public static void SetInt(string key, int value)
    {
        Remove(key);
        Data.Ints[key] = value;
    }

    public static void SetFloat(string key, float value)
    {
        Remove(key);
        Data.Floats[key] = value;
    }

    public static void SetString(string key, string value)
    {
        Remove(key);
        Data.Strings[key] = value ?? string.Empty;
    }

    private static void Remove(string key)
    {
        Data.Ints.Remove(key);
        Data.Floats.Remove(key);
        Data.Strings.Remove(key);
    }

    private static void HookCloud()
    {
        CloudDatabase.OnDataLoaded -= CloudDataLoaded;
        CloudDatabase.OnDataLoaded += CloudDataLoaded;
    }

    private static void CloudDataLoaded()
    {
        if (OnDataLoaded != null)
        {
            OnDataLoaded();
        }
    }

    private static string Check(string text)
    {
        using (SHA256 sha = SHA256.Create())
        {
            return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(Salt + text)));
        }
    }

    private static void Write()
    {
        string text = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Data)));
        PlayerPrefs.SetString(StoreKey, text);
        PlayerPrefs.SetString(CheckKey, Check(text));
        PlayerPrefs.Save();
    }

    // Data whose checksum does not match was edited outside the game and is not used.
    private static Store Read()
    {
        string text = PlayerPrefs.GetString(StoreKey, string.Empty);
        if (text.Length == 0)
        {
            return new Store();
        }
        try
        {
            if (PlayerPrefs.GetString(CheckKey, string.Empty) != Check(text))
            {
                throw new FormatException("checksum mismatch");
            }
            return JsonConvert.DeserializeObject<Store>(Encoding.UTF8.GetString(Convert.FromBase64String(text))) ?? new Store();
        }
        catch (Exception e)
        {
            Debug.LogWarning("SecurePlayerPrefs: saved data rejected (" + e.Message + ")");
            return new Store();
        }
    }
}
