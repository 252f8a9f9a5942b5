/*
 * Holds the daily reward state: the day counter, the cycle length, the reset settings, the two
 * times the controller compares, and one claimed flag per day. The flags are stored in
 * SecurePlayerPrefs under claimedRewards as XML. ClaimReward writes them and raises the static
 * OnRewardClaimed. Every initialised instance answers that event by reloading the flags, and views
 * also subscribe to it. MaxDays must be set before Init so that a missing save yields a correctly
 * sized array.
 */
using System;
using WelbeVel.Utility;
using WelbeVel.Serialize;
namespace WelbeVel.GamerServices.DailyReward.Model
{
    [Serializable]
    public class DailyRewardModel : IDailyRewardModel
    {
        /// <summary>
        /// Static, so one claim notifies every subscriber across all instances.
        /// </summary>
        public static Action OnRewardClaimed;
        private int currentDay = 0;
        private int maxDays = 0;
        private bool resetAfterAbsence;
        private bool resetAfterMaxDays;
        private DateTime secureTime;
        private DateTime lastRewardedTime;
        private bool[] claimedRewards;

        public int CurrentDay
        {
            get
            {
                return currentDay;
            }
            set
            {
                currentDay = value;
            }
        }

        public int MaxDays
        {
            get
            {
                return maxDays;
            }
            set
            {
                maxDays = value;
            }
        }


        public DateTime SecureTime
        {
            get
            {
                return secureTime;
            }

            set
            {
                secureTime = value;
            }
        }

        public DateTime LastRewardedTime
        {
            get
            {
                return lastRewardedTime;
            }

            set
            {
                lastRewardedTime = value;
            }
        }

        public bool ResetAfterAbscence
        {
            get
            {
                return resetAfterAbsence;
            }
            set
            {
                resetAfterAbsence = value;
            }
        }

        public bool ResetAfterMaxDays
        {
            get
            {
                return resetAfterMaxDays;
            }
            set
            {
                resetAfterMaxDays = value;
            }
        }

        public void Init()
        {
            DailyRewardModel.OnRewardClaimed += UpdateRewards;
            // LoadData reloads the flags and raises OnRewardClaimed, refreshing subscribed views
            // right away.
            LoadData();
        }

        private void OnDisable()
        {
            DailyRewardModel.OnRewardClaimed -= UpdateRewards;
        }

        protected void UpdateRewards()
        {
            // When nothing deserialises, starts with maxDays unclaimed flags; with maxDays 7 that
            // is seven false values.
            claimedRewards = SerializeToString.XmlDeserializeFromString<bool[]>((SecurePlayerPrefs.GetString("claimedRewards", string.Empty))) ?? new bool[maxDays];
        }

        /// <summary>
        /// Leaves claimedRewards untouched; only the in-memory counters and settings are cleared.
        /// </summary>
        public void Reset()
        {
            currentDay = 0;
            lastRewardedTime = DateTime.MinValue;
            maxDays = 0;
            resetAfterAbsence = false;
            resetAfterMaxDays = false;
        }

        public void LoadData()
        {
            UpdateRewards();
            if (OnRewardClaimed != null)
                OnRewardClaimed();
        }

        public virtual void ClaimReward(int index)
        {
            if (claimedRewards == null)
                claimedRewards = new bool[maxDays];

            // Array.Resize keeps the leading flags and pads with false or truncates, for example
            // from 5 to 7 entries.
            if (claimedRewards.Length != maxDays)
                Array.Resize(ref claimedRewards, maxDays);

            // An index at or past the length is not marked, but the array is still saved and the
            // event still fires.
            if (index < claimedRewards.Length)
                claimedRewards[index] = true;

            SecurePlayerPrefs.SetString("claimedRewards", SerializeToString.XmlSerializeToString(claimedRewards));

            if (OnRewardClaimed != null)
                OnRewardClaimed();
        }

        public virtual bool RewardClaimed(int index)
        {
            // Any index outside the array, or no array yet, reads as unclaimed.
            if (claimedRewards == null || index < 0 || index >= claimedRewards.Length)
                return false;
            return claimedRewards[index];
        }
    }
}
