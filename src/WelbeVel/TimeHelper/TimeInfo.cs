using System;

namespace WelbeVel.TimeHelper
{
    /// <summary>
    /// A duration set in the inspector as days, hours, minutes and seconds.
    /// </summary>
    [Serializable]
    public class TimeInfo
    {
        public int Days;
        public int Hours;
        public int Minutes;
        public int Seconds;

        public TimeInfo(int days, int hours, int minutes, int seconds)
        {
            Days = days;
            Hours = hours;
            Minutes = minutes;
            Seconds = seconds;
        }

        public TimeSpan GetTimeSpan()
        {
            return new TimeSpan(Days, Hours, Minutes, Seconds);
        }
    }
}
