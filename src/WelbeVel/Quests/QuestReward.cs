/*
 * Abstract base for quest rewards, plus extension helpers that find a reward by exact type and
 * claim a whole array one after another. ClaimRewards merges rewards that share a combine id into
 * a single claim and chains each claim's completion callback to start the next.
 */
using System;
using System.Collections.Generic;

using UnityEngine;


namespace WelbeVel.Quests
{
    public abstract class QuestReward : ScriptableObject
    {
        public virtual Sprite Icon { get { return null; } }
        public virtual string Name { get { return string.Empty; } }
        public virtual string Amount { get { return string.Empty; } }

        /// <summary>
        /// By default the key is the runtime type name.
        /// </summary>
        public virtual string Key { get { return GetType().Name; } }
        public virtual Sprite GetIcon(string key, int amount = 0) { return Icon; }
        public virtual string GetName(string key, int amount = 0) { return Name; }

        /// <summary>
        /// Combining is off by default. A combining subclass overrides this along with
        /// GetCombinedItem, GetCombineId and the list overload of ClaimReward.
        /// </summary>
        public virtual bool CanCombine { get { return false; } }
        public virtual object GetCombinedItem() { return null; }
        public virtual string GetCombineId() { return GetType().Name; }
        public virtual void ClaimReward(List<object> combineItems, Vector3 UILocation, Action onComplete = null) { }

        public abstract void ClaimReward(Vector3 UILocation, Action onComplete = null);
        public abstract void ClaimReward(Vector3 UILocation, int amount, string key = "", Action onComplete = null);
    }
    public static class QuestRewardHelper
    {
        /// <summary>
        /// Matches the exact runtime type only, not subclasses, and returns null when nothing
        /// matches.
        /// </summary>
        public static QuestReward FindItemType<T>(this QuestReward[] questReward) where T : QuestReward
        {
            return questReward.FindItemType(typeof(T)) as T;
        }

        public static QuestReward FindItemType(this QuestReward[] questReward, Type type)
        {
            return Array.Find(questReward, a => a.GetType() == type);
        }


        /// <summary>
        /// Claims the rewards in order, calling the next one only when the previous one invokes its
        /// onComplete. onComplete runs after the last reward, or at once for a null or empty array.
        /// </summary>
        public static void ClaimRewards(this QuestReward[] questReward, Vector3 UILocation, Action onComplete = null)
        {
            if (questReward == null || questReward.Length == 0)
            {
                if(onComplete != null)
                {
                    onComplete.Invoke();
                }

                return;
            }

            // Groups rewards by combine id in order of first appearance. For example, combinable
            // Gold, then Gem, then combinable Gold give two entries: Gold holding two items, and
            // Gem.
            List<CombinedItem> rewardItems = new List<CombinedItem>();
            for (int q = 0; q < questReward.Length; ++q)
            {
                QuestReward reward = questReward[q];
                CombinedItem item = null;

                if (reward.CanCombine)
                {
                    item = rewardItems.Find(a => a.id == reward.GetCombineId());
                    if (item == null)
                    {
                        item = new CombinedItem();

                        item.id = reward.GetCombineId();
                        item.reward = reward;
                        item.CanCombine = true;
                        rewardItems.Add(item);
                    }

                    item.Items.Add(reward.GetCombinedItem());
                }
                else
                {
                    item = new CombinedItem();
                    item.reward = reward;
                    rewardItems.Add(item);
                }
            }

            // Terminal entry whose callback is the caller's onComplete, so the last real reward
            // chains into it.
            CombinedItem lastItem = new CombinedItem();
            lastItem.NextCallBack = onComplete;
            rewardItems.Add(lastItem);

            // Each lambda reads the next entry's NextCallBack when it runs, not when it is built,
            // so entries assigned later in this loop are already set. tempInt gives each lambda
            // its own copy of the index.
            for (int c = 0; c < rewardItems.Count - 1; c++)
            {
                var combinedItem = rewardItems[c];

                int tempInt = c + 1;
                if (combinedItem.CanCombine)
                {
                    combinedItem.NextCallBack = () =>
                    {
                        combinedItem.reward.ClaimReward(combinedItem.Items, UILocation, rewardItems[tempInt].NextCallBack);
                    };
                }
                else
                {
                    combinedItem.NextCallBack = () =>
                    {
                        combinedItem.reward.ClaimReward(UILocation, rewardItems[tempInt].NextCallBack);
                    };
                }
            }

            // Starts the chain. A reward that never invokes its callback stops every later reward.
            rewardItems[0].NextCallBack.Invoke();
        }

        /// <summary>
        /// id is set only for combinable groups, and Items collects each member's GetCombinedItem
        /// value.
        /// </summary>
        private class CombinedItem
        {
            public string id;
            public QuestReward reward;
            public Action NextCallBack;
            public bool CanCombine;
            public List<object> Items = new List<object>();
        }
    }
}
