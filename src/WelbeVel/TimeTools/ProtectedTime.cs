/*
 * Keeps an in-game UTC clock and a running play-time total that persist between sessions as XML in
 * SecurePlayerPrefs. Load restores the saved record once and forces a server query. After that,
 * AddSecond advances the clock every real second, and UpdateTime periodically asks
 * ServerTimeChecker to resync it through LoadServerTime. Save writes the clock and play time back
 * after each query, when focus is lost and when the object is destroyed. The static methods reach
 * the shared singleton instance, and GetUTCTime and IsTimeValid call Load first.
 */
using System;
using System.Collections;
using UnityEngine;
using WelbeVel.Serialize;
using WelbeVel.Services.Impl;

namespace WelbeVel.TimeTools
{
    public class ProtectedTime : Singleton<ProtectedTime>
    {
        /// <summary>
        /// Persisted record: Time and TimeOffset hold DateTime ticks, TotalPlayTime holds whole
        /// seconds of play up to the last Save, and HasServerTime records whether any server query
        /// has ever succeeded.
        /// </summary>
        [Serializable]
        public class TimeProtectorData
        {
            public long TotalPlayTime;
            public bool HasServerTime;
            public long Time;
            public long TimeOffset;
        }

        public double CheatTime;
        /// <summary>
        /// Seconds UpdateTime waits between resync attempts: the shorter delay after a failed
        /// query, the longer one after a success.
        /// </summary>
        protected const float NoServerTimeDelay = 180;
        protected const float ServerTimeDelay = 600;

        protected bool _hasServerTime;
        protected DateTime _serverTime;
        /// <summary>
        /// Counts AddSecond ticks since the last query; an unforced query needs it above 60.
        /// </summary>
        protected int _counter;
        /// <summary>
        /// Loaded from storage and never advanced during the session, so adding Time.time to it in
        /// GetPlayTime and Save gives the running total without counting this session twice.
        /// </summary>
        protected long _totalPlayTime;
        protected TimeProtectorData _timeProtectorData;

        protected float UpdateTimeDelaySecs = NoServerTimeDelay;

        protected WelbeVel.Services.Impl.ServerTimeChecker _serverTimeChecker = new WelbeVel.Services.Impl.ServerTimeChecker();

        protected DateTime _currentTime = new DateTime();

        public static DateTime GetUTCTime()
        {
            Singleton<ProtectedTime>.Instance.Load();
            return Singleton<ProtectedTime>.Instance._currentTime;
        }

        public static long GetPlayTime()
        {
            // Does not call Load, so before Load has run it reports only this session's seconds.
            return Singleton<ProtectedTime>.Instance._totalPlayTime + (long)Time.time;
        }

        public static bool IsTimeValid()
        {
            Singleton<ProtectedTime>.Instance.Load();
            // Becomes true after the first successful query and stays true across sessions,
            // because the flag is saved and no shown code clears it.
            return Singleton<ProtectedTime>.Instance._timeProtectorData.HasServerTime;
        }

        public static void ForceTimeUpdate()
        {
            Singleton<ProtectedTime>.Instance.LoadServerTime(true);
        }

        protected void Load()
        {
            // The body runs once; later calls return at once because the record is already set.
            if (_timeProtectorData == null)
            {
                _timeProtectorData = SerializeToString.XmlDeserializeFromString<TimeProtectorData>(SecurePlayerPrefs.GetString("ProtectorTimeData",string.Empty));
                // When nothing usable is deserialized, a fresh record starting at the device's UTC
                // time is created and stored at once.
                if (_timeProtectorData == null)
                {
                    _timeProtectorData = new TimeProtectorData();
                    _timeProtectorData.Time = DateTime.UtcNow.Ticks;
                    SecurePlayerPrefs.SetString("ProtectorTimeData", SerializeToString.XmlSerializeToString(_timeProtectorData));
                }

                _currentTime = new DateTime(_timeProtectorData.Time);
                _totalPlayTime = _timeProtectorData.TotalPlayTime;
                // Forced, because _counter is still 0 here and would block an unforced query.
                LoadServerTime(true);
            }
        }

        protected void Save()
        {
            if (_timeProtectorData != null)
            {
                _timeProtectorData.Time = _currentTime.Ticks;
                _timeProtectorData.TotalPlayTime = _totalPlayTime + (long)Time.time;
            }
            SecurePlayerPrefs.SetString("ProtectorTimeData", SerializeToString.XmlSerializeToString(_timeProtectorData));
        }

        protected override void Ini()
        {
            Load();
            // Both loops run for the life of the object on unscaled real time, so changing
            // timeScale does not slow the clock.
            StartCoroutine("AddSecond");
            StartCoroutine("UpdateTime");
        }

        IEnumerator UpdateTime()
        {
            while (true)
            {
                // The delay is reread on each pass, so a change made by the query callback applies
                // from the next wait; after the first 180 s wait _counter is about 180, above 60,
                // so the query goes ahead.
                yield return new WaitForSecondsRealtime(UpdateTimeDelaySecs);
                LoadServerTime();
            }
        }

        IEnumerator AddSecond()
        {
            while (true)
            {
                yield return new WaitForSecondsRealtime(1);
                _currentTime = _currentTime.AddSeconds(1);
                _counter++;
            }
        }

        protected void LoadServerTime(bool forceUpdate = false)
        {
            if (_counter > 60 || forceUpdate)
            {
                _serverTimeChecker.GetServerTime((result, succeed) =>
                    {
                        if (succeed)
                        {
                            // Only the first success ever measures the offset; later successes
                            // reuse the saved TimeOffset.
                            var oldTimeStatus = _timeProtectorData.HasServerTime;
                            _timeProtectorData.HasServerTime = true;
                            _timeProtectorData.Time = result.Ticks;

                            var givenTime = new DateTime(result.Ticks);
                            if (!oldTimeStatus)
                            {
                                // Compares time of day only, device minus server: a server at
                                // 10:00:00 and a device at 10:02:30 give +150 s (1,500,000,000
                                // ticks), which is then added to every server time.
                                var givenTOD = new TimeSpan(givenTime.Hour, givenTime.Minute, givenTime.Second);
                                var currentTOD = new TimeSpan(DateTime.UtcNow.Hour, DateTime.UtcNow.Minute, DateTime.UtcNow.Second);
                                _timeProtectorData.TimeOffset = (currentTOD - givenTOD).Ticks;
                            }
                            _currentTime = givenTime.Add(new TimeSpan(_timeProtectorData.TimeOffset));
                            UpdateTimeDelaySecs = ServerTimeDelay;
                        }
                        else if (!_timeProtectorData.HasServerTime)
                        {
                            // Never synced, so the clock falls back to the device clock.
                            _currentTime = DateTime.UtcNow;
                            UpdateTimeDelaySecs = NoServerTimeDelay;
                        }
                        else
                        {
                            // Synced before, so the ticking clock is kept and the next retry comes
                            // sooner.
                            UpdateTimeDelaySecs = NoServerTimeDelay;
                        }
                    });
                // The reset and the Save happen whether or not the query succeeds.
                _counter = 0;
                Save();
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            Save();
        }

        void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                // Unforced, so regaining focus queries only if more than 60 seconds have ticked
                // since the last query.
                LoadServerTime();
            }
            else
            {
                Save();
            }
        }

    }
}
