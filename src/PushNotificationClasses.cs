/*
 * Turns key/value pairs from incoming push messages into pending reward entries and keeps them in
 * a static list stored as JSON in secure player prefs. The list is loaded once, extended and saved
 * on each message, then pruned by PushRewardData.CheckRewards, which also decides whether the
 * reward menu opens; the reward screen consumes it from the front.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using WelbeVel;
using WelbeVel.Quests;
using UnityEngine;
using WelbeVel.Serialize;
using WelbeVel.UI;
using UnityEngine.SceneManagement;
using Firebase.Messaging;
using Firebase.Analytics;

[Serializable, DataContract]
public class PushNotificationRewardData
{
    [DataMember]
    public string Key;
    [DataMember]
    public string Value = string.Empty;
}

public class PushNotificationReward : Singleton<PushNotificationReward>
{
    /// <summary>
    /// Receives the whole pending list after each message is merged, before it is saved or pruned.
    /// </summary>
    public static Action<List<PushNotificationRewardData>> OnNotificationReward;
    public PushRewardData PushRewardData;
    /// <summary>
    /// Shared with the reward screen, which claims entries from index 0; null until Load runs.
    /// </summary>
    public static List<PushNotificationRewardData> RewardData;

    protected override void Ini()
    {
        FirebaseMessaging.MessageReceived += OnMessageReceived;
        SceneManager.activeSceneChanged += ActiveSceneChanged;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        SceneManager.activeSceneChanged -= ActiveSceneChanged;
        FirebaseMessaging.MessageReceived -= OnMessageReceived;
    }

    protected void ActiveSceneChanged(Scene scene0, Scene scene1)
    {
        Load();
        // A scene change reopens the menu for rewards that arrived while no menu manager existed;
        // CheckRewards also drops entries whose key matches no reward.
        if (MenuManager.Instance != null && PushRewardData != null && PushRewardData.CheckRewards(ref RewardData))
        {
            MenuManager.Instance.OpenMenu("PushNotificationReward", false, true);
        }
    }

    public static void Load()
    {
        // Only the first call reads storage; missing or unreadable data yields an empty list.
        if (RewardData == null)
            RewardData = SerializeToString.JsonDeserializeFromString<List<PushNotificationRewardData>>(SecurePlayerPrefs.GetString("PushNotificationReward", string.Empty)) ?? new List<PushNotificationRewardData>();
    }

    public static void Save()
    {
        SecurePlayerPrefs.SetString("PushNotificationReward", SerializeToString.JsonSerializeToString(RewardData));
    }

    public virtual void OnMessageReceived(object sender, MessageReceivedEventArgs e)
    {
        Load();
        foreach (KeyValuePair<string, string> data in e.Message.Data)
        {
            // A pair already pending with the same key and value is skipped; the same key with a
            // different value adds a new entry.
            if (RewardData.Find(a => a.Key == data.Key && a.Value == data.Value) != null)
                continue;
            
            FirebaseAnalytics.LogEvent("notification_gifts", 
                new Parameter[] { 
                    new Parameter("key_value", data.Key + " " + data.Value)
                });

            PushNotificationRewardData nd = new PushNotificationRewardData();
            nd.Value = data.Value;
            nd.Key = data.Key;
            RewardData.Add(nd);
        }

        if (OnNotificationReward != null)
            OnNotificationReward(RewardData);

        // Saved before pruning, so stored data can still hold keys that CheckRewards then removes
        // from memory.
        Save();

        if (MenuManager.Instance != null && PushRewardData != null && PushRewardData.CheckRewards(ref RewardData))
        {
            MenuManager.Instance.OpenMenu("PushNotificationReward", false, true);
        }
    }
}
