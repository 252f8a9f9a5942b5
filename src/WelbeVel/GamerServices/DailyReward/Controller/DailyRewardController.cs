/*
 * Decides whether a daily reward is due and advances the saved day count when it is. Init must run
 * after Model, View and Service are set. It copies the settings into the model, loads the saved
 * day and last reward time through the service, and stamps the current time. If a reward is due it
 * calls CheckForReward, which raises OnRewardedResult and, through SetRewarded, increments the
 * day, raises OnRewarded and saves. Time checks from TimeEvents repeat the view update and, while
 * the Init result holds, the same path.
 */
using System;
using WelbeVel.GamerServices.DailyReward.Model;
using WelbeVel.GamerServices.DailyReward.View;
using WelbeVel.GamerServices.DailyReward.Service;
using UnityEngine;
using WelbeVel.TimeTools;

namespace WelbeVel.GamerServices.DailyReward.Controller
{
    public class DailyRewardController : IDailyRewardController
    {
        public event Action<bool> OnRewardedResult;
        public event Action<int> OnRewarded;

        private IDailyRewardModel model;
        public IDailyRewardModel Model
        {
            get
            {
                return model;
            }
            set
            {
                model = value;
            }
        }

        private IDailyRewardView view;
        public IDailyRewardView View
        {
            get
            {
                return view;
            }
            set
            {
                view = value;
            }
        }

        private IDailyRewardService service;
        public IDailyRewardService Service
        {
            get
            {
                return service;
            }
            set
            {
                service = value;
            }
        }

        /// <summary>
        /// Set only in Init; OnTimeCheck reuses this value rather than checking again.
        /// </summary>
        private bool rewardAvailable;
        public bool RewardAvailable
        {
            get
            {
                return rewardAvailable;
            }
            set
            {
                rewardAvailable = value;
            }
        }

        private bool DEBUG;
        /// <summary>
        /// Limits the day increment and save to the first successful check of this controller
        /// instance.
        /// </summary>
        private bool onlyOnce = true;

        public void Init(int maxDays, bool resetAfterAbscence, bool resetAfterMaxDays)
        {
            Model.ResetAfterAbscence = resetAfterAbscence;
            Model.ResetAfterMaxDays = resetAfterMaxDays;
            Model.MaxDays = maxDays;
            // Load needs Service with its storage already assigned.
            Load();

            if (CheckSecureTime())
            {
                rewardAvailable = CheckRewardResult();
                UpdateView();

                if (rewardAvailable)
                    ShowAvailable();
            }

            // Subscribed on each Init call; calling Init twice forwards each claim twice.
            View.ClaimReward += Model.ClaimReward;

            TimeEvents.OnCheckResult += OnTimeCheck;
        }

        private void OnTimeCheck(HourCheckResult hourCheckResult)
        {
            if (CheckSecureTime())
            {
                UpdateView();

                if (rewardAvailable)
                    ShowAvailable();
            }

        }

        public void CheckForReward()
        {
            // A later call can raise OnRewardedResult(true) again, because Save does not update
            // the model's LastRewardedTime, but SetRewarded then returns early.
            if (CheckRewardResult())
            {
                onRewardedResult(true);

                SetRewarded();
            }
            else
            {
                onRewardedResult(false);
            }
        }


        public void Reset()
        {
            // Model.Reset also zeroes MaxDays and clears both reset flags; Save then stores day 0
            // and the current time as the last reward time.
            Model.Reset();
            Save();
        }

        public void UpdateView()
        {
            View.UpdateView();
        }

        public void Load()
        {
            Model.CurrentDay = Service.LoadCurrentDay();
            Model.LastRewardedTime = Service.LoadLastRewardedDay();
        }

        public void Save()
        {
            Service.SaveCurrentDay(Model.CurrentDay);
            // Stores SecureTime, the moment of this check, as the last reward time.
            Service.SaveLastRewardedDay(Model.SecureTime);
        }

        private void ShowAvailable()
        {
            // The claim path runs before the view is told, so the view already sees the
            // incremented day.
            CheckForReward();
            View.ShowAvailable();
        }

        private bool CheckSecureTime()
        {
            // Uses the local device clock and always reports success, so every time-dependent path
            // runs.
            Model.SecureTime = System.DateTime.Now;
            return true;
        }

        private void SetRewarded()
        {
            if (!onlyOnce)
                return;

            onlyOnce = false;
            // Example: day 2 becomes 3 and OnRewarded receives 3.
            Model.CurrentDay++;
            onRewarded(Model.CurrentDay);

            // At or past MaxDays with ResetAfterMaxDays on, nothing is saved here; Reset below
            // saves day 0.
            if (Model.CurrentDay < Model.MaxDays || !Model.ResetAfterMaxDays)
                Save();

            if (Model.ResetAfterMaxDays && Model.CurrentDay >= Model.MaxDays)
                Reset();
        }

        private void onRewarded(int day)
        {
            if (OnRewarded != null)
                OnRewarded(day);
        }

        private void onRewardedResult(bool result)
        {
            if (OnRewardedResult != null)
                OnRewardedResult(result);
        }

        private bool CheckRewardResult()
        {
            if (DEBUG)
                Debug.Log("DailyReward - @CheckForReward");

            // Day 0 means no reward has been taken yet in this cycle, so one is due at once.
            if (Model.CurrentDay == 0)
            {
                if (DEBUG)
                    Debug.Log("RewardDay = 0 so return true.");

                return true;
            }
            else if (Model.CurrentDay > 0)
            {
                if (DEBUG)
                    Debug.Log("RewardDay is above 0, so look futher.");

                // A positive day with no stored time is treated as not due.
                if (Model.LastRewardedTime == DateTime.MinValue)
                {
                    if (DEBUG)
                        Debug.Log("LastRewardedTime is DateTime.MinValue, so nothing changed. Return false for now!");

                    return false;
                }
                else if (Model.LastRewardedTime != DateTime.MinValue)
                {
                    if (DEBUG)
                        Debug.Log("LastRewardedTime is not DateTime.MinValue, so look futher.");

                    // Calendar dates are compared. For example, last day 10 and now 11 gives a
                    // reward; now 12 with absence reset on resets instead.
                    var dif = (Model.SecureTime.Date - Model.LastRewardedTime.Date).Days;
                    if (dif > 0)
                    {
                        if (Model.ResetAfterAbscence)
                        {
                            if (DEBUG)
                                Debug.Log("ResetAfterAbsence is true, so check the difference between the two days: " + dif);

                            // dif is 1 here: exactly the next calendar day.
                            if (dif < 2)
                            {
                                if (DEBUG)
                                    Debug.Log("Difference is less then 2, so its whithin 1 day!");

                                return true;
                            }
                            else if (dif >= 2)
                            {
                                if (DEBUG)
                                    Debug.Log("Difference is more then 2, so its more then 1 day! Reset progress and reward day one again.");

                                // Reset zeroes the day and saves, so the next check finds day 0
                                // and reports a reward due; this check still returns false.
                                Reset();

                                return false;
                            }
                        }

                        if (DEBUG)
                            Debug.Log("SecureTime DayOfYear is above of LastRewardedTime DayOfYear.");

                        if (DEBUG)
                            Debug.Log("SecureTime DayOfYear: " + Model.SecureTime.DayOfYear.ToString());

                        if (DEBUG)
                            Debug.Log("LastRewardedTime DayOfYear: " + Model.LastRewardedTime.DayOfYear.ToString());

                        // Without absence reset, any gap of one or more days, for example 5,
                        // grants a reward and keeps the day count.
                        return true;
                    }
                    else if (dif < 0)
                    {
                        if (DEBUG)
                            Debug.Log("SecureTime DayOfYear is under LastRewardedTime DayOfYear.");

                        if (DEBUG)
                            Debug.Log("SecureTime DayOfYear: " + Model.SecureTime.DayOfYear.ToString());

                        if (DEBUG)
                            Debug.Log("LastRewardedTime DayOfYear: " + Model.LastRewardedTime.DayOfYear.ToString());

                        // A clock set back before the last reward gives nothing.
                        return false;
                    }
                    else
                    {
                        if (DEBUG)
                            Debug.Log("SecureTime DayOfYear is not above or under LastRewardedTime DayOfYear. Maybe its the same.");

                        if (DEBUG)
                            Debug.Log("SecureTime DayOfYear: " + Model.SecureTime.DayOfYear.ToString());

                        if (DEBUG)
                            Debug.Log("LastRewardedTime DayOfYear: " + Model.LastRewardedTime.DayOfYear.ToString());

                        // Same calendar day: already rewarded today.
                        return false;
                    }
                }
            }

            if (DEBUG)
                Debug.Log("Don't qualify for a reward!");

            // Reached only by a negative CurrentDay.
            return false;
        }
    }
}
