using System;

namespace WelbeVel.Services.Api
{
    /// <summary>
    /// This is disposable, so release it with using or Dispose when finished.
    /// </summary>
    public interface IHTML : IDisposable
    {
        // Gets the HTML of the resource.
        string GetHTML ( string resource );
    }
}
