namespace WelbeVel.Services.Impl
{
    using System;
    using System.Net.Sockets;
    using Api;
    /// <summary>
    /// A class that's used to make a tcp connection
    /// </summary>
    public class TcpConnection:IConnection
    {
        // thr errormessage for when the connection timesout.
        public const string FailedToConnectMessage = "Failed to connect";

        // The errormessage for when no networkstream has been found.
        public const string NoStreamMessage = "Couldn't get a network stream";

        // The tcpclient to use.
        private readonly TcpClient _client;

        // The time to time-out;
        private readonly int _timeOut;

        // The hostname of the server to connect to.
        private readonly string _hostName;

        // The port to connect to.
        private readonly int _port;

        // To detect redundant calls
        private bool disposedValue = false;

        // the error of the connection.
        private string _error = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="TcpConnection"/> class.
        /// </summary>
        /// <param name="hostName">The hostname of the client to connect to.</param>
        /// <param name="port">The port of the client to connect to.</param>
        /// <param name="timeOut">The time to time-out when no ocnnection could be established.</param>
        public TcpConnection(string hostName, int port, int timeOut)
        {
            // A single TcpClient is created per instance, and the EndConnect callback closes it on
            // failure, so a failed instance cannot connect again.
            _client = new TcpClient();
            _timeOut = timeOut;
            _hostName = hostName;
            _port = port;
        }

        /// <summary>
        /// Gets the error (if any) of the previous connection.
        /// </summary>
        public string Error
        {
            get
            {
                return _error;
            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="TcpConnection"/> class.
        /// </summary>
        ~TcpConnection()
        {
            // Do not change this code. Put clean-up code in Dispose(false)
            Dispose(false);
        }


        /// <summary>
        /// Connects to the server.
        /// </summary>
        /// <param name="callback">The action to call after a successfull connection.</param>
        /// <returns>True if the connection was succesfull, false if not.</returns>
        public bool Connect(Action<NetworkStream> callback)
        {
            var state = new State(_client, true);
            // The connect runs asynchronously and then waits at most _timeOut milliseconds; state
            // goes to the callback so it can tell whether this wait already gave up.
            IAsyncResult result = _client.BeginConnect(_hostName, _port, EndConnect, state);
            // A timed-out wait sets Succes to false, so EndConnect, when it runs later, closes the
            // client.
            state.Succes = result.AsyncWaitHandle.WaitOne(_timeOut, false);

            if (!state.Succes || ! _client.Connected)
            {
                _error = FailedToConnectMessage;
                return false;
            }

            // Callers receive the stream through the callback and must not dispose the client
            // through it.
            var stream = _client.GetStream();
            if(stream == null)
            {
                _error = NoStreamMessage;
                return false;
            }
            if(callback != null)
            {
                callback.Invoke(stream);
            }
            return true;
        }

        /// <summary>
        /// The callback method for when the BeginConnect method is called.
        /// </summary>
        /// <param name="asyncResult">the state of the connection.</param>
        private void EndConnect(IAsyncResult asyncResult)
        {
            State state = (State)asyncResult.AsyncState;
            TcpClient client = state.Client;
            try
            {
                // Any connect exception is swallowed here; failure shows up instead as Connected
                // being false.
                client.EndConnect(asyncResult);
            }
            catch
            {

            }
            // A client that is connected but whose wait already timed out is still closed, because
            // Connect has by then reported failure.
            if(client.Connected && state.Succes)
            {
                return;
            }
            client.Close();
        }

        /// <summary>
        /// Releases the resources used by this instance.
        /// </summary>
        /// <param name="disposing">true when called from Dispose, false when called from the finalizer.</param>
        protected virtual void Dispose(bool disposing)
        {
            if(!disposedValue)
            {
                // when called by user
                if(disposing)
                {
                    _client.Close();
                }

                // No Unmanaged resources

                // No large fields:

                disposedValue = true;
            }
        }

        /// <summary>
        /// Disposes the object properly freeing unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Do not change this code. Put clean-up code in the Dispose(Boolean disposing) method. 
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A class that holds the state of a tcp connection.
        /// </summary>
        internal class State
        {
            /// <summary>
            /// The client of the tcp connection.
            /// </summary>
            public readonly TcpClient Client;
            /// <summary>
            /// Starts out true and is overwritten with the wait result in Connect.
            /// </summary>
            public bool Succes;


            /// <summary>
            /// Initializes a new instance of the <see cref="State"/> class.
            /// </summary>
            /// <param name="client">The client to use.</param>
            /// <param name="succes">True if the connection was succesfull, false if not.</param>
            public State(TcpClient client, bool succes)
            {
                Client = client;
                Succes = succes;
            }
        }
    }
}
