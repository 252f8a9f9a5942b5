/*
 * Static hub that relays time ticks and time-check results to listeners through public Action
 * fields. ServerTimeTool calls the internal raisers, writes CurrentUTCTime every frame, and
 * subscribes its CheckDifference to _forceTimeCheck while enabled. As a result, ForceTimeCheck
 * does nothing when no such tool is enabled.
 */
using System;

namespace WelbeVel.TimeTools
{
    public static class TimeEvents
    {
        public static Action<int> OnHourPassed;
        public static Action<int> OnMinutePassed;
        public static Action<int> OnSecondPassed;
        public static Action OnCheatDetected;

        private static HourCheckResult _lastHourCheck;
        public static DateTime CurrentUTCTime;

        /// <summary>
        /// Last time our gametime has been checked
        /// </summary>
        /// <returns></returns>
        public static HourCheckResult GetLastTimeCheck()
        {
            // Before the first UpdateTime call this returns a fresh placeholder with 0 days, a
            // default DateTime and no success, rather than null.
            var result = _lastHourCheck != null ? _lastHourCheck : new HourCheckResult(0, new DateTime(), false);
            return result;
        }
        
        public static Action<HourCheckResult> OnCheckResult;
        internal static Action _forceTimeCheck;
        
        public static void ForceTimeCheck()
        {
            if(_forceTimeCheck != null)
                _forceTimeCheck();
        }


        internal static void MinutePassed(int minutes)
        {
            if(OnMinutePassed != null)
                OnMinutePassed(minutes);
        }

        internal static void HourPassed(int hours)
        {
            if(OnHourPassed != null)
                OnHourPassed(hours);
        }

        internal static void SecondPassed(int seconds)
        {
            if(OnSecondPassed != null)
                OnSecondPassed(seconds);
        }

        internal static void UpdateTime(int days, DateTime timeChecked, bool succesFullChecked)
        {
            // The result is stored before listeners run, so calling GetLastTimeCheck inside an
            // OnCheckResult handler already returns it.
            _lastHourCheck = new HourCheckResult(days, timeChecked, succesFullChecked);
            if (OnCheckResult != null)
                OnCheckResult(_lastHourCheck);
        }

        internal static void CheatedDetected()
        {
            if (OnCheatDetected != null)
                OnCheatDetected();
        }
    }
}
