/*
 * Generates a batch of reward entries from a fixed per-day list padded with random picks. It
 * resolves a saved entry back to its reward definition by id, and marks entries collected when
 * claimed. GenerateRewards calls each RewardBase's own GenerateRewards. GetReward searches Days
 * before RandomRewards, and ClaimReward uses GetReward and hands the payout to the reward itself.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelbeVel.DailyReward
{
    [Serializable]
    [CreateAssetMenu(fileName = "Daily Rewards Data", menuName = "WelbeVel/Daily Rewards Data")]
    public class DailyRewardsData : ScriptableObject
    {
        public List<RewardBase> Days = new List<RewardBase>();

        public List<RewardBase> RandomRewards = new List<RewardBase>();

        /// <summary>
        /// Fixed day rewards come first, from day up to the smaller of day + total and Days.Count.
        /// Random rewards then fill the list up to total entries.
        /// </summary>
        public virtual GeneratedRewardSaveData[] GenerateRewards(int day, int total)
        {
            List<GeneratedRewardSaveData> result = new List<GeneratedRewardSaveData>();

            // Example: with 7 Days, day 5 and total 4, indexes 5 and 6 are tried; if both can
            // generate, 2 random entries follow. A day at or past Days.Count adds no fixed
            // entries.
            for (int i = day; i < Mathf.Min(day + total, Days.Count); i++)
            {
                if (Days[i].CanGenerateRewards())
                    result.Add(Days[i].GenerateRewards());
            }

            var randomData = new List<GeneratedRewardSaveData>();

            // Counts from result.Count, so days skipped by CanGenerateRewards are also filled
            // randomly. RandomRewards must be non-empty whenever padding is needed.
            for (int i = result.Count; i < total; i++)
            {
                // Integer Random.Range excludes its upper bound, so the index already falls in
                // 0..Count-1; the Min keeps it there.
                var index = Mathf.Min(UnityEngine.Random.Range(0, RandomRewards.Count), RandomRewards.Count - 1);
                randomData.Add(RandomRewards[index].GenerateRewards());
            }
            // Only the random block is sorted, ascending by RewardPriority; fixed day entries keep
            // their order ahead of it.
            randomData = (from x in randomData orderby x.RewardPriority select x).ToList();

            result.AddRange(randomData);

            return result.ToArray();
        }

        public virtual RewardBase GetReward(GeneratedRewardSaveData saveData)
        {
            if (saveData != null)
                return GetReward(saveData.id);
            return null;
        }

        public virtual RewardBase GetReward(string id)
        {
            // An id present in both lists resolves to the Days entry.
            var reward = Days.Find(a => a.id == id);

            if (reward == null)
                reward = RandomRewards.Find(a => a.id == id);
            
            return reward;
        }

        public virtual void ClaimReward(GeneratedRewardSaveData data, Vector3 UIWorldPos, Action callBack)
        {
            // An entry that is already collected is ignored, so a second claim pays nothing.
            if (data.State != RewardState.Collected)
            {
                var reward = GetReward(data);
                if (reward != null)
                    reward.ClaimReward(data, UIWorldPos, callBack.Invoke);
                // Set even when no reward matches the id, and right after the claim starts rather
                // than when the callback fires.
                data.State = RewardState.Collected;
            }
        }
    }
}
