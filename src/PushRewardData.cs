/*
 * Maps pending push entries to configured quest rewards by the part of the key before the first
 * underscore, and prunes entries that match none.
 */
using System;
using System.Collections.Generic;
using WelbeVel;
using WelbeVel.Quests;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using WelbeVel.UI;

[Serializable]
[CreateAssetMenu(fileName = "PushRewardData", menuName = "WelbeVel/PushReward Data", order = 1)]
public class PushRewardData : ScriptableObject
{
    public QuestReward[] Rewards;

    public QuestReward GetReward(string key)
    {
        string[] keys = key.Split('_');
        if (keys == null || keys.Length == 0) return null;
        // For "coins_5" only "coins" is compared, first exactly, then ignoring case.
        QuestReward reward = Array.Find(Rewards, a => a.Key == keys[0]);
        if (reward == null)
            reward = Array.Find(Rewards, a => a.Key.ToLower() == keys[0].ToLower());
        return reward;
    }

    public bool CheckRewards(ref List<PushNotificationRewardData> list)
    {
        if (list == null) return false;
        for (int i = 0; i < list.Count; i++)
        {
            if (GetReward(list[i].Key) == null)
            {
                list.RemoveAt(i);
                // Stepping back keeps the item that shifted into index i from being skipped.
                i--;
            }
        }
        return list.Count != 0;
    }
}
