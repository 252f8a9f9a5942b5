/*
 * Throttles server time queries and flags a device clock that differs from the server by a whole
 * day or more. GetServerTime either runs a fresh query through a short-lived ServerTimeChecker or
 * replays the last ServerTimeResult, depending on how long ago the last check was. The query
 * lambda updates the cached time, the tamper flag and the last-check time, and CheckServerTime
 * then packs these into the result passed to the caller.
 */
using System;
using UnityEngine;
using WelbeVel.Services.Impl;

namespace WelbeVel.TimeTools
{
    /// <summary>
    /// Query to our server counter
    /// </summary>
    public class ServerTimeUtility
    {
        private const int DefaultDayLimit = 0;
        private const int DefaultHourLimit = 0;

        private DateTime _cachedServerTime;
        private DateTime _utcTime;
        private bool _tamperedWithTime;
        private ServerTimeResult _lastServerTimeResult;

        private DateTime _lastTimeChecked;

        /// <summary>
        /// Both stay 0 in the shown code, so any whole-day gap counts as tampering and any
        /// whole-hour gap allows a new query.
        /// </summary>
        private int _dayLimit;
        private int _hourLimit;

        public DateTime CachedServerTime
        {
            get { return _cachedServerTime; }
        }

        public bool IsTamperedWithTime
        {
            get { return _tamperedWithTime; }
        }

        public ServerTimeResult LastServerTimeResult
        {
            get { return _lastServerTimeResult; }
        }

        /// <summary>
        /// Query our servertime via a callback
        /// </summary>
        /// <param name="callback"></param>
        public void GetServerTime(Action<ServerTimeResult> callback)
        {
            if (IsAllowedToCheck())
            {
                CheckServerTime(callback);
            }
            else
            {
                SendCallback(callback, _lastServerTimeResult);
            }
        }

        /// <summary>
        /// Returns the servertime
        /// </summary>
        /// <param name="callback"></param>
        private void CheckServerTime(Action<ServerTimeResult> callback)
        {
            bool succesState = false;
            // The checker is disposed when the using block ends, right after GetServerTime
            // returns.
            using (ServerTimeChecker timeChecker = new ServerTimeChecker())
            {
                timeChecker.GetServerTime((time, succes) =>
                {
                    // succesState and the fields below reach the result built after the using
                    // block only if the lambda has run by then; otherwise succesState stays false.
                    succesState = succes;
                    if (succes)
                    {
                        // Only successes refresh the cache, so CachedServerTime keeps the last
                        // good value.
                        _cachedServerTime = time;
                    }
                    
                    _utcTime = DateTime.UtcNow;
                    // Days is the whole-day part, truncated toward zero: a server 1 day 3 hours
                    // ahead gives 1 and is flagged under the zero limit, while 23 hours gives 0.
                    var days = Math.Abs(GetDays(time, _utcTime));
                    var tampered = days > _dayLimit;

                    // A failed query never reports tampering, whatever time it returned.
                    _tamperedWithTime = tampered && succes;
                    // Set on failure too, so a failed query also starts the wait before the next
                    // real query.
                    _lastTimeChecked = _utcTime;
                });
            }
            // A failed query carries the default time, as ServerTimeResult.ServerTime promises.
            _lastServerTimeResult = new ServerTimeResult(succesState ? _cachedServerTime : new DateTime(), succesState, _utcTime, _tamperedWithTime);
            SendCallback(callback, _lastServerTimeResult);
        }

        private void SendCallback(Action<ServerTimeResult> callback, ServerTimeResult result)
        {
            // A null callback is skipped, but the result is still stored.
            if (callback != null)
            {
                callback(result);
            }
        }

        private TimeSpan GetDifference(DateTime first, DateTime second)
        {
            return (first - second);
        }

        private int GetDays(DateTime first, DateTime second)
        {
            var time = GetDifference(first, second);
            return time.Days;
        }

        private int GetHours(DateTime first, DateTime second)
        {
            var dif = GetDifference(first, second);
            return dif.Hours;
        }

        private bool IsAllowedToCheck()
        {
            // A default DateTime means no check has finished yet, so the first call always
            // queries.
            if (_lastTimeChecked == new DateTime())
            {
                return true;
            }

            // Uses the Hours component, not total hours: after 30 minutes it is 0, which is not
            // above the zero limit, so the cached result is replayed; after 90 minutes it is 1 and
            // a query runs.
            var diff = GetHours(_lastTimeChecked, DateTime.UtcNow);
            return Math.Abs(diff) > _hourLimit;
        }

    }
}
