using System;
using UnityEngine;

namespace WelbeVel.TimeTools
{
    /// <summary>
    /// Drives second, minute and hour events from an internal timer and publishes the current UTC
    /// estimate to TimeEvents. It also compares device time against a saved value to flag clock
    /// changes.
    /// </summary>
    public class ServerTimeTool : Singleton<ServerTimeTool>
    {
        [Serializable]
        public class TimeFrame
        {
            public enum Type
            {
                Minutes = 0,
                Hours = 1
            }
            /// <summary>
            /// Validate raises Amount to at least these values; for example, 5 minutes becomes 10.
            /// The minimum itself is kept.
            /// </summary>
            public const int MinutesMinimum = 10;
            public const int HoursMinimum = 1;
            public Type FrameType;
            public int Amount;

            public TimeFrame()
            {
                // With the defaults (Minutes, 0) a new frame starts at 10 minutes. Ini validates
                // again after the fields may have been filled by Unity.
                Validate();
            }

            public void Validate()
            {
                if (FrameType == Type.Minutes && Amount <= MinutesMinimum)
                {
                    Amount = MinutesMinimum;
                }
                if (FrameType == Type.Hours && Amount <= HoursMinimum)
                {
                    Amount = HoursMinimum;
                }
            }
        }

        private const string LocalTimeSaveKey = "Local_Time";

        private const int OneDay = 1;
        private const int MinutesInHour = 60;

        //The increment, this will result in checking every 10 minutes or every 1 hour for example

        [SerializeField]
        private TimeFrame _timeRecheck;

        //variables that are loaded
        private DateTime _serverTime;
        private DateTime _localTime;
        private bool _tamperedWithTime;

        //Counters/trackers
        private int _minutesSindsLastRecheck;
        private double timeCounter;
        private DateTime _timeUpdate;

        private ServerTimeUtility _timeUtility = new ServerTimeUtility();
        private InternalTimer _timer = new InternalTimer();

        protected override void Ini()
        {
            Load();
            if (_timeRecheck != null)
            {
                _timeRecheck.Validate();
            }

            _timer.OnMinutesPassed += MinutesPassed;
            _timer.OnHourPassed += HourPassed;
            _timer.OnSecondsPassed += SecondsPassed;
            _timer.SetEnabled(true);
        }

        private void OnEnable()
        {
            // TimeEvents.ForceTimeCheck reaches CheckDifference only while this component is
            // enabled.
            TimeEvents._forceTimeCheck += CheckDifference;
        }

        private void OnDisable()
        {
            TimeEvents._forceTimeCheck -= CheckDifference;
        }

        void Start()
        {
            CheckDifference();
        }

        void OnDestroy()
        {
            _timer.OnMinutesPassed -= MinutesPassed;
            _timer.OnHourPassed -= HourPassed;
            _timer.OnSecondsPassed -= SecondsPassed;
        }

        void Update()
        {
            // The enumerator returned by the timer is stepped once per frame with unscaled time.
            _timer.UpdateTimer(Time.unscaledDeltaTime).MoveNext();
            timeCounter += (Time.unscaledDeltaTime);
            // The current time is the last accepted time plus the unscaled seconds since then.
            // UpdateTime resets timeCounter.
            _timeUpdate = _serverTime.AddSeconds(timeCounter);
            TimeEvents.CurrentUTCTime = _timeUpdate;
        }

        /// <summary>
        /// Once called, we try to check the server time
        /// </summary>
        internal void CheckDifference()
        {
            var oldLocalTime = _localTime;
            var localTime = GetLocalTime();

            // TimeSpan.Days truncates, so 23 h 59 m counts as 0 days.
            var roundedDifference = (localTime - oldLocalTime);
            var days = roundedDifference.Days;

            //If we never synced a time before, this will be our first local time to compare with
            if (oldLocalTime == new DateTime())
            {
                // First run: device time is accepted and stored, since there is nothing to compare
                // against.
                UpdateTime(0,localTime,true);
                _minutesSindsLastRecheck = 0;
                _localTime = localTime;
                Save();
                return;
            }

            
            if (days < OneDay)//less than a day since we saved our last time, do not return a result
            {
                // Device time is accepted, but _localTime is not replaced, so the day count keeps
                // growing from the saved reference.
                UpdateTime(0, localTime,true);
                _minutesSindsLastRecheck = 0;
            }
            if (days >= OneDay)//more than a day since last saved save
            {
                // This returns the DateTime default unless the utility's callback ran before
                // GetServerTime returned.
                var serverTime = GetServerTime();
                var roundSDAftrSync = (serverTime - oldLocalTime);
                var daysSinceAftrSync = roundSDAftrSync.Days;
                //Our time is more than a day later than the one we previously saved, so we need to check our time with a server

                //We got a response from our timeserver
                if (serverTime != new DateTime() && daysSinceAftrSync < OneDay)
                {
                    //Local time moved a day or more while the server reports less, so the local time was changed
                    _tamperedWithTime = true;
                    UpdateTime(roundSDAftrSync.Days, serverTime, true);
                    _minutesSindsLastRecheck = 0;
                    return;
                }

                if (serverTime == new DateTime())//there was no response from our timeserver
                {
                    // No server answer: the days are reported as unsuccessful and _serverTime is
                    // left unchanged.
                    UpdateTime(roundSDAftrSync.Days, localTime, false);
                    _minutesSindsLastRecheck = 0;
                    return;
                }

                if (daysSinceAftrSync >= OneDay)
                {
                    // Both 2 days past the saved time: the change is accepted and saved as the new
                    // reference. Device 3 days against server 2 days: flagged, and nothing is
                    // updated or saved.
                    if (days == daysSinceAftrSync)
                    {
                        UpdateTime(roundSDAftrSync.Days, localTime, true);
                        //Overwrite the tampering check when both dates are >= 1d
                        _tamperedWithTime = false;
                        _localTime = localTime;
                        Save();
                    }

                    if (days != daysSinceAftrSync)
                    {
                        //User tampered with his time
                        _tamperedWithTime = true;
                    }
                }
            }

            _minutesSindsLastRecheck = 0;
        }

        private DateTime GetServerTime()
        {
            var timeToReturn = new DateTime();
            _timeUtility.GetServerTime(result =>
            {
                timeToReturn = result.ServerTime;
                _tamperedWithTime = result.TamperedWithTime;
            });
            return timeToReturn;
        }
        private void UpdateTime(int days, DateTime timeChecked, bool succesFullChecked)
        {
            if (succesFullChecked)
            {
                timeCounter = 0;
                _serverTime = timeChecked;
                TimeEvents.CurrentUTCTime = _serverTime;
            }
            
            TimeEvents.UpdateTime(days, timeChecked, succesFullChecked);
        }

        private DateTime GetLocalTime()
        {
            return DateTime.UtcNow;
        }

        private void Load()
        {
            // A failed parse leaves the DateTime default, which CheckDifference treats as a first
            // run. Save and Load both format with the current culture.
            DateTime.TryParse(SecurePlayerPrefs.GetString(LocalTimeSaveKey, string.Empty), out _localTime);
        }

        /// <summary>
        /// Save to PlayerPrefs
        /// </summary>
        private void Save()
        {
            SecurePlayerPrefs.SetString(LocalTimeSaveKey, _localTime.ToString());
        }

        private void MinutesPassed(int minutes)
        {
            TimeEvents.MinutePassed(minutes);
            // This counts MinutesPassed calls; CheckDifference resets it to 0.
            _minutesSindsLastRecheck++;
            CheckForRecheck();
        }

        private void HourPassed(int hour)
        {
            TimeEvents.HourPassed(hour);
        }

        private void SecondsPassed(int seconds)
        {
            TimeEvents.SecondPassed(seconds);
        }

        /// <summary>
        /// Query our server for an updated time
        /// </summary>
        private void CheckForRecheck()
        {
            // Hours use integer division. With Amount 2, 119 minutes does not trigger a recheck
            // and 120 does.
            if (_timeRecheck.FrameType == TimeFrame.Type.Minutes && _minutesSindsLastRecheck >= _timeRecheck.Amount)
            {
                CheckDifference();
            }
            if (_timeRecheck.FrameType == TimeFrame.Type.Hours && _minutesSindsLastRecheck/MinutesInHour >= _timeRecheck.Amount)
            {
                CheckDifference();
            }
        }
    }
}
