using System;

namespace WelbeVel.TimeTools
{
    /// <summary>
    /// Contains a result from our servertime checker
    /// </summary>
    public class ServerTimeResult
    {
        /// <summary>
        /// If connection succesful, returns the servertime. If it failed, returns base value of DateTime
        /// </summary>
        public readonly DateTime ServerTime;
        /// <summary>
        /// The time we registered from our local device
        /// </summary>
        public readonly DateTime UTCTime;
        /// <summary>
        /// If we could connect to a server, succes -> true, else false
        /// </summary>
        public readonly bool ServerTimeSuccesState;
        /// <summary>
        /// If we detected a variance between server time and our local time is too big, we declare the player as cheater
        /// </summary>
        public readonly bool TamperedWithTime;

        /// <summary>
        /// Server results
        /// </summary>
        /// <param name="serverTime">Time from the server</param>
        /// <param name="serverTimeSuccesState">If we could connect without an error</param>
        /// <param name="utcTime">Our local time</param>
        /// <param name="tamperedWith">Cheating detected</param>
        public ServerTimeResult(DateTime serverTime, bool serverTimeSuccesState, DateTime utcTime, bool tamperedWith)
        {
            // Values are stored as given. ServerTimeUtility passes its cached time, which keeps
            // the last successful server time after a failed request, so ServerTime is not reset
            // to the DateTime default on failure.
            ServerTime = serverTime;
            ServerTimeSuccesState = serverTimeSuccesState;
            UTCTime = utcTime;
            TamperedWithTime = tamperedWith;
        }
    }
}
