/*
 * Unity PropertyAttribute whose four readonly flags say which time units, from days to seconds,
 * the drawer for the marked field should show.
 */
using UnityEngine;

namespace WelbeVel.TimeHelper
{
    public class DisplayTimeAttribute : PropertyAttribute
    {
        public readonly bool ShowDays;
        public readonly bool ShowHours;
        public readonly bool ShowMinutes;
        public readonly bool ShowSeconds;

        /// <summary>
        /// Only showSeconds is required; the other flags default to minutes on and hours and days
        /// off, matching the parameterless constructor.
        /// </summary>
        public DisplayTimeAttribute(bool showSeconds, bool showMinutes = true, bool showHours = false, bool showDays = false)
        {
            this.ShowSeconds = showSeconds;
            this.ShowMinutes = showMinutes;
            this.ShowHours = showHours;
            this.ShowDays = showDays;
        }

        public DisplayTimeAttribute()
        {
            this.ShowSeconds = true;
            this.ShowMinutes = true;
            this.ShowHours = false;
            this.ShowDays = false;
        }
    }
}
