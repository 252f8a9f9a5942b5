using System;

namespace WelbeVel.Services.Api
{
    /// <summary>
    /// Same shape as IServerTime, but success is reported as a bool.
    /// </summary>
    public interface IServerTimeChecker : IDisposable
    {
        // Gets the server time and whether it succeeded.
        void GetServerTime ( Action<DateTime, bool> callback );
    }
}
