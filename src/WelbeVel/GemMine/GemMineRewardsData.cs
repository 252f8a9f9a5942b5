/*
 * Holds the configured reward pools and turns them into saved reward entries: day rewards are
 * taken in order from a window of Days, and random rewards fill the remaining slots. Saved entries
 * are later resolved back to their definitions by id for display and claiming.
 */
namespace WelbeVel.GemMine {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    [CreateAssetMenu(menuName = "WelbeVel/GemMine Rewards", fileName = "GemMine Rewards", order = 1)]
    [Serializable]
    public class GemMineRewardsData : ScriptableObject {
        public List<GemMineRewardBase> Days = new List<GemMineRewardBase>();

        public List<GemMineRewardBase> RandomRewards = new List<GemMineRewardBase>();

        /// <summary>
        /// This returns total entries when RandomRewards is not empty. Day rewards come first, from
        /// index day up to day + total or Days.Count, skipping those that can't generate. Random picks
        /// fill the rest.
        /// </summary>
        public virtual GeneratedRewardSaveData[] GenerateRewards(int day, int total) {
            var rewards = new List<GeneratedRewardSaveData>();
            for (var i = day; i < Mathf.Min(day + total, Days.Count); i++) {
                if (Days[i].CanGenerateRewards())
                    rewards.Add(Days[i].GenerateRewards());
            }

            var randomRewards = new List<GeneratedRewardSaveData>();
            for (var i = rewards.Count; i < total; i++) {
                var index = Mathf.Min(UnityEngine.Random.Range(0, RandomRewards.Count), RandomRewards.Count - 1);
                randomRewards.Add(RandomRewards[index].GenerateRewards());
            }

            // Only the random picks are sorted, by ascending RewardPriority, so day rewards stay
            // first in order. With day 2, total 4 and five Days, indices 2 to 4 are tried and at
            // least one random pick follows.
            randomRewards = randomRewards.OrderBy(x => x.RewardPriority).ToList();
            rewards.AddRange(randomRewards);
            return rewards.ToArray();
        }

        public virtual GemMineRewardBase GetReward(GeneratedRewardSaveData saveData) {
            return saveData == null ? null : GetReward(saveData.id);
        }

        public virtual GemMineRewardBase GetReward(string id) {
            // Days is searched before RandomRewards, so an id in both resolves to the Days entry;
            // an unknown id returns null.
            var reward = Days.Find(a => a.id == id);
            if (reward == null)
                reward = RandomRewards.Find(a => a.id == id);
            return reward;
        }

        public virtual void ClaimReward(GeneratedRewardSaveData data, Vector3 UIWorldPos, Action callBack) {
            if (data.State != RewardState.Collected) {
                var reward = GetReward(data);
                if (reward != null)
                    reward.ClaimReward(data, UIWorldPos, callBack.Invoke);
                // The entry is marked Collected once the claim starts, even when no definition was
                // found.
                data.State = RewardState.Collected;
            }
        }
    }
}
