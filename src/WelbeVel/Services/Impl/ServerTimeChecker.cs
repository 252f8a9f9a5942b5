namespace WelbeVel.Services.Impl
{
    using System;
    using System.Net;
    using Api;
    using UnityEngine;

    /// <summary>
    /// Asks the time server for the UTC time over ServerTimeService and calls back at once with the
    /// time and whether it was obtained. The server is the setting GAME_TIME_SERVER ("host:port",
    /// an environment variable), by default 127.0.0.1:13013; a host that is not this machine is
    /// refused and 127.0.0.1 is used instead.
    /// </summary>
    public class ServerTimeChecker : IServerTimeChecker
    {
        public const string Setting = "GAME_TIME_SERVER";
        public const int DefaultPort = 13013;
        private const string DefaultHost = "127.0.0.1";
        // The state ServerTimeService reports when nothing went wrong.
        private const string NoError = "Succes";
        private const int TimeOut = 1000;

        public void GetServerTime(Action<DateTime, bool> callback)
        {
            DateTime time = new DateTime();
            bool succeeded = false;
            try
            {
                Uri server = ReadSetting().Uri;
                using (ServerTimeService service = new ServerTimeService(
                    new InternetConnectivity(new HTMLFromUrl(TimeOut), server.ToString()),
                    new ParseDateFromServerResponse(),
                    new TcpConnection(server.DnsSafeHost, server.Port, TimeOut),
                    new StreamResponse()))
                {
                    // A failed connect reports an error state and leaves the default time; either marks failure.
                    service.GetServerTime((result, state) =>
                    {
                        time = result;
                        succeeded = state == NoError && result != new DateTime();
                    });
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("ServerTimeChecker: " + e.Message);
                succeeded = false;
            }

            if (callback != null)
            {
                callback(succeeded ? time : new DateTime(), succeeded);
            }
        }

        public void Dispose()
        {
        }

        private static UriBuilder ReadSetting()
        {
            string host = DefaultHost;
            int port = DefaultPort;
            string value = Environment.GetEnvironmentVariable(Setting);
            if (!string.IsNullOrEmpty(value))
            {
                int colon = value.LastIndexOf(':');
                host = colon > 0 ? value.Substring(0, colon).Trim('[', ']') : value;
                if (colon > 0 && !int.TryParse(value.Substring(colon + 1), out port))
                {
                    port = DefaultPort;
                }

                IPAddress address;
                if (host != "localhost" && !(IPAddress.TryParse(host, out address) && IPAddress.IsLoopback(address)))
                {
                    Debug.LogWarning("ServerTimeChecker: " + Setting + " names " + host + ", which is not this machine; using " + DefaultHost);
                    host = DefaultHost;
                }
            }
            return new UriBuilder("http", host, port);
        }
    }
}
