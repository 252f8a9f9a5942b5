using System;
using System.Net.Sockets;

namespace WelbeVel.Services.Api
{
    /// <summary>
    /// Connect returns a bool, and Error holds the last error text. It is disposable, so release it
    /// when finished.
    /// </summary>
    public interface IConnection : IDisposable
    {
        // The last error of the connection.
        string Error { get; }

        // Connects and passes the stream to the callback.
        bool Connect ( Action<NetworkStream> callback );
    }
}
