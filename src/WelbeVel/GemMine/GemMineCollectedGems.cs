/*
 * Keeps the gem and reward counters in SecurePlayerPrefs. It loads them lazily on the first
 * property access. The Add and Subtract methods change a counter, store it and then raise its
 * update event. Setting a property directly changes only the in-memory value. The static helpers
 * map an unlock index to the number of gems it needs.
 */
using System;
using UnityEngine;

namespace WelbeVel.GemMine
{
    public static class GemMineCollectedGems
    {
        public static Action OnCollectedGemsUpdate;
        public static int CollectedGems
        {
            get
            {
                Load();
                return _collectedGems;
            }
            set
            {
                Load();
                _collectedGems = value;
            }
        }
        private static int _collectedGems;

        public static Action OnCollectedRewardsUpdate;
        public static int CollectedRewards
        {
            get
            {
                Load();
                return _collectedRewards;
            }
            set
            {
                Load();
                _collectedRewards = value;
            }
        }
        private static int _collectedRewards;


        /// <summary>
        /// Set before reading, so Load reads storage at most once per run; later storage changes
        /// made elsewhere are not seen.
        /// </summary>
        private static bool loaded = false;

        public static void AddCollectedGem(int amount)
        {
            CollectedGems += amount;
            // Gems never go below zero. Subtracting 50 from 30 stores 0.
            _collectedGems = Mathf.Max(_collectedGems, 0);
            SecurePlayerPrefs.SetInt("CollectedGems", _collectedGems);

            if (OnCollectedGemsUpdate != null)
                OnCollectedGemsUpdate();
        }

        public static void SubtractCollectedGem(int amount)
        {
            CollectedGems -= amount;
            _collectedGems = Mathf.Max(_collectedGems, 0);
            SecurePlayerPrefs.SetInt("CollectedGems", _collectedGems);

            if (OnCollectedGemsUpdate != null)
                OnCollectedGemsUpdate();
        }

        public static void AddCollectedReward(int amount)
        {
            // Unlike gems, the reward count is not clamped at zero.
            CollectedRewards += amount;
            SecurePlayerPrefs.SetInt("CollectedRewards", _collectedRewards);

            if (OnCollectedRewardsUpdate != null)
                OnCollectedRewardsUpdate();
        }

        private static void Load()
        {
            if (loaded)
                return;

            loaded = true;

            _collectedGems = SecurePlayerPrefs.GetInt("CollectedGems", 0);
            _collectedRewards = SecurePlayerPrefs.GetInt("CollectedRewards", 0);
        }

        public static bool CanUnlock(int index)
        {
            return CollectedGems >= GetRequiredGems(index);
        }

        /// <summary>
        /// Returns the next threshold above gemValue, capped at the index-3 threshold of 145. For
        /// 50, ceil(10/35) is 1, giving 75. For 75, the result lands exactly on 75, so it moves on
        /// to 110. For 10, ceil(-30/35) is 0, giving 40. For 200 or 145, it returns 145.
        /// </summary>
        public static int GetNextRequiredGems(int gemValue)
        {
            int diff = gemValue - 40;
            int value = Mathf.CeilToInt(diff / 35f);

            int maxValue = GetRequiredGems(3);
            int currentValue = Mathf.Min(GetRequiredGems(value), maxValue);
            if (gemValue == currentValue) 
                return Mathf.Min(GetRequiredGems(value + 1), maxValue);

            return currentValue;
        }

        public static int GetRequiredGems(int index)
        {
            // Thresholds are 40, 75, 110 and 145 for indices 0 to 3. Negative indices are treated
            // as 0.
            return 40 + Mathf.Max(index, 0) * 35;
        }
    }
}
