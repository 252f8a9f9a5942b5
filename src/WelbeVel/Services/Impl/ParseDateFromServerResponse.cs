namespace WelbeVel.Services.Impl
{
    using System;
    using Api;

    /// <summary>
    /// class that's used to parse a date from the response of the NIST server.
    /// </summary>
    public class ParseDateFromServerResponse : IDateTimeParser
    {
        // The modified julian date from the 1st of january in 2000.
        private const int ModifiedJulianDate = 51544;

        // The index that the time zone UTC usually begins in the response from the server.
        private const int StartIndexUTC = 38;

        // The start index of the julian date in the response from the server.
        private const int StartIndexJulianDate = 1;

        // The start index of the year in the response from the server.
        private const int StartIndexYear = 7;

        // The start index of the month in the response from the server.
        private const int StartIndexMonth = 10;

        // The start index of the day in the response from the server.
        private const int StartIndexDay = 13;

        // The start index of the hour in the response from the server.
        private const int StartIndexHour = 16;

        // The start index of the minute in the response from the server.
        private const int StartIndexMinute = 19;

        // The start index of the second in the response from the server.
        private const int StartIndexSecond = 22;

        // The length of the UTC-string.
        private const int LengthUTC = 9;

        // the length of the year month day hour minute and seconds part of the response from the server; 
        private const int LengthDefault = 2;

        // The length of the julian date part of the response from the server.
        private const int LengthJulianDate = 5;

        // The total length of the response from the server.
        private const int LengthResource = 47;

        // The UTC time code for NIST.
        private const string UTCNIST = "UTC(NIST)";

        /// <summary>
        /// initializes a new instance of the class./>
        /// </summary>
        public ParseDateFromServerResponse()
        {

        }

        /// <summary>
        /// Parses the datetime out of the response from the NIST server.
        /// </summary>
        /// <param name="resource">The response form the server.</param>
        /// <returns>The current datetime that the response represtents</returns>
        public DateTime ParseDate(string resource)
        {
            var date = new DateTime();
            // The line must be longer than 47 characters and carry the time-code marker at offset
            // 38; anything else returns default(DateTime), which is 0001-01-01 00:00:00. The
            // length check comes first so the Substring at 38 cannot go out of range.
            if(resource != null && resource.Length > LengthResource && resource.Substring(StartIndexUTC, LengthUTC).Equals(UTCNIST))
            {
                // Fields are read at fixed offsets: MJD at 1 (5 digits), then two-digit year,
                // month, day, hour, minute and second at 7, 10, 13, 16, 19 and 22.
                var julianDate = ParseSubstring(resource, StartIndexJulianDate, LengthJulianDate);
                var year = ParseSubstring(resource, StartIndexYear, LengthDefault);
                var month = ParseSubstring(resource, StartIndexMonth, LengthDefault);
                var day = ParseSubstring(resource, StartIndexDay, LengthDefault);
                var hour = ParseSubstring(resource, StartIndexHour, LengthDefault);
                var minute = ParseSubstring(resource, StartIndexMinute, LengthDefault);
                var second = ParseSubstring(resource, StartIndexSecond, LengthDefault);
                // The server gives only a two-digit year. An MJD above 51544 adds 2000, so year 24
                // becomes 2024; an MJD at or below it adds 1999.
                if(julianDate > ModifiedJulianDate)
                {
                    year += 2000;
                }
                else
                {
                    year += 1999;
                }
                // A field that failed to parse becomes 0, and month or day 0 makes this
                // constructor throw ArgumentOutOfRangeException.
                date = new DateTime(year, month, day, hour, minute, second);
            }
            return date;
        }

        /// <summary>
        /// Parses a substring in the resource
        /// </summary>
        /// <param name="resource">the server response to parse the substring from.</param>
        /// <param name="startIndex">the start index of the substring.</param>
        /// <param name="length">the length of the substring.</param>
        /// <returns>The parsed number, or 0 if the substring is not a number.</returns>
        private int ParseSubstring(string resource, int startIndex, int length)
        {
            int result = 0;
            // The TryParse result is ignored on purpose, so a non-numeric field yields 0 instead
            // of throwing.
            Int32.TryParse(resource.Substring(startIndex, length), out result);
            return result;
        }
    }
}
