using System;

namespace WelbeVel.Services.Api
{
    /// <summary>
    /// Answers with a bool directly, so the call does not return until the check is done.
    /// </summary>
    public interface IInternetConnectivity : IDisposable
    {
        // Determines whether there is internet connectivity.
        bool HasInternetConnectivity ();
    }
}
