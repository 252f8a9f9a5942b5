/*
 * Extension methods that pick entries from IRarity lists by weighted random draw, using each
 * entry's Rarity as its weight. Each picker sums the weights, draws a number below the sum with
 * UnityEngine.Random.Range, and returns the first entry whose running sum passes the draw. The
 * item getters map the empty-list result -1 to null. GetRandomTreasuryItems repeats the plain
 * picker against a budget of 100 Weight points and collects clones of what it picks.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace WelbeVel.MiniGames
{
	public static class RarityListHelper
    {
        /// <summary>
        /// Helper to return random Treasury items with respect to Rarity
        /// </summary>
        public static int GetRandomTreasuryItemsIndex<T>(this IList<T> list) where T : class, IRarity
        {
            // Empty lists give -1, which the item getters turn into null.
            if (list.Count == 0)
            {
                return -1;
            }

            int totalWeight = 0;
            foreach (T item in list)
            {
                totalWeight += item.Rarity;
            }
            int selectedWeight = UnityEngine.Random.Range(0, totalWeight);

            totalWeight = 0;
            // Range excludes its upper bound, so each item wins with chance Rarity/total; for
            // rarities 10, 30 and 60 and a draw of 25, the running sums 10 then 40 stop at index
            // 1.
            for (int i = 0; i < list.Count; i++)
            {
                totalWeight += list[i].Rarity;
                if (selectedWeight < totalWeight)
                {
                    return i;
                }
            }
            // Reached when every rarity is 0, since Range(0, 0) returns 0.
            return list.Count - 1;
        }

        public static int GetMultipliedRandomTreasuryItemsIndex<T>(this IList<T> list, float multiplier = 1) where T : class, IRarity
        {
            if (list.Count == 0)
            {
                return -1;
            }

            int totalWeight = 0;
            foreach (T item in list)
            {
                totalWeight += item.Rarity;
            }
            // Here the draw is always 0 to 99, whatever the rarities sum to, so the scaled
            // rarities act as percentage shares.
            int selectedWeight = UnityEngine.Random.Range(0, 100);

            totalWeight = 0;
            for (int i = 0; i < list.Count; i++)
            {
                // With rarities 20 and 30 and multiplier 2 the sums are 40 and 100, so a draw of
                // 55 returns index 1.
                totalWeight += Mathf.RoundToInt(list[i].Rarity * multiplier);
                if (selectedWeight < totalWeight)
                {
                    // A hit on an item whose IsRandomItem is false moves on; with non-negative
                    // rarities, the next random item is returned instead.
                    if (list[i].IsRandomItem)
                    {
                        return i;
                    }
                }
            }
            // Also the result when the draw reaches past the scaled total, e.g. draws of 50 to 99
            // for rarities 20 and 30 at multiplier 1.
            return 0;
        }

        public static int GetRandomTreasuryItemsIndex<T>(this IList<T> list, Type[] supportedTypes, int minRarity, int maxRarity) where T : class, IRarity
        {
            if (list.Count == 0)
            {
                return -1;
            }

            int totalWeight = 0;
            List<int> idsList = new List<int>();
            for (int i = 0; i < list.Count; i++)
            {
                T item = list[i];
                // A null or empty type array applies no type filter; otherwise the runtime type
                // must match exactly, so a SailsTreasure does not pass for FlagsTreasure.
                if (supportedTypes != null && supportedTypes.Length > 0)
                {
                    if (!supportedTypes.Contains(list[i].GetType()))
                    {
                        continue;
                    }
                }

                if (item.Rarity >= minRarity && item.Rarity <= maxRarity)
                {
                    totalWeight += item.Rarity;
                    idsList.Add(i);
                }
            }

            int selectedWeight = UnityEngine.Random.Range(0, totalWeight);

            totalWeight = 0;
            // Returns the index into the original list, not into idsList.
            for (int i = 0; i < idsList.Count; i++)
            {
                int index = idsList[i];
                T item = list[index];
                totalWeight += item.Rarity;
                if (selectedWeight < totalWeight)
                {
                    return index;
                }
            }

            // Reached when nothing passes the filters or the kept rarities are all 0.
            return list.Count - 1;
        }

        public static T GetRandomTreasuryItem<T>(this IList<T> list) where T : class, IRarity
        {
            var index = list.GetRandomTreasuryItemsIndex();
            if (index == -1)
            {
                return null;
            }

            return list[index];
        }

        public static T GetRandomTreasuryItem<T>(this IList<T> list, Type[] supportedTypes, int minRarity, int maxRarity) where T : class, IRarity
        {
            var index = list.GetRandomTreasuryItemsIndex(supportedTypes, minRarity, maxRarity);
            if (index == -1)
            {
                return null;
            }

            return list[index];
        }

        public static IList<T> GetRandomTreasuryItems<T>(this IList<T> _list, Type[] supportedTypes, int minRarity, int maxRarity, int maxItems) where T : class, IRarity, ICloneable
        {
            var list = Array.FindAll(_list.ToArray(), x => x.Rarity >= minRarity && x.Rarity <= maxRarity && supportedTypes.Contains(x.GetType())).ToArray();
            IList<T> newList;
            List<T> lowerTotalWeightList = new List<T>();
            int totalWeight = 100;

            // Each pass takes a rarity-weighted item whose Weight fits the remaining budget; with
            // weights 60, 25 and 25, a first pick of 60 leaves 40, a 25 leaves 15, and nothing
            // fits after that.
            while (totalWeight > 0 && maxItems > 0)
            {
                //find all items with weight lower than totalWeight, so it can continue decreasing the totalWeight variable
                newList = Array.FindAll(list, x => x.Weight <= totalWeight && supportedTypes.Contains(x.GetType()));

                //check if list is clear, in order to break
                if (newList == null || newList.Count == 0)
                {
                    totalWeight = 0;
                    break;
                }

                // search random item in the list
                T item = newList[newList.GetRandomTreasuryItemsIndex()];
                totalWeight -= item.Weight;
                // Shallow clone, so later changes to a pick's fields leave the list entry
                // untouched.
                lowerTotalWeightList.Add((T)item.Clone());

                maxItems--;
            }

            return lowerTotalWeightList;
        }
    }
}
