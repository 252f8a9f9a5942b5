using System;
using System.IO;

namespace WelbeVel.Services.Api
{
    /// <summary>
    /// Accepts any Stream, such as the NetworkStream passed by IConnection.Connect.
    /// </summary>
    public interface IStreamResponse : IDisposable
    {
        // Reads the response from the stream.
        string GetResponse ( Stream stream );
    }
}
