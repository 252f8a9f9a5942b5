using System;

namespace WelbeVel.Services.Api
{
    /// <summary>
    /// The callback gets a time and an error string, while IServerTimeChecker gets a bool.
    /// </summary>
    public interface IServerTime : IDisposable
    {
        // Gets the server time and an error message.
        void GetServerTime ( Action<DateTime, string> callback );
    }
}
