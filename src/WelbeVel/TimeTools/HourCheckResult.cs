/*
 * Carries the result of a time check: the days passed, the time checked, and whether the check
 * succeeded.
 */
using System;
using UnityEngine;

namespace WelbeVel.TimeTools {
    public class HourCheckResult {

        public HourCheckResult( int daysPassed, DateTime timeChecked, bool timeSuccesfullChecked ) {
            DaysPassed = daysPassed;
            TimeChecked = timeChecked;
            TimeSuccesfullChecked = timeSuccesfullChecked;
        }

        public bool TimeSuccesfullChecked;
        public int DaysPassed;
        public DateTime TimeChecked;
    }
}
