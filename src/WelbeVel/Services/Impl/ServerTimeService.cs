namespace WelbeVel.Services.Impl
{
    using System;
    using System.Net.Sockets;
    using Api;

    /// <summary>
    /// The servertimeservice
    /// </summary>
    public class ServerTimeService : IServerTime
    {
        // the state when there is no internet connectivity.
        private const string NoInternetConnectivity = "No Internet Connectivity";
        // the state when there are no errors.
        private const string Succes = "Succes";

        // The internet connectivity service.
        private IInternetConnectivity _internetConnectivity;

        // The datetime parser to use.
        private IDateTimeParser _dateTimeParser;

        // The streamresponse service
        private IStreamResponse _streamResponse;

        // The connection service
        private IConnection _connection;

        // The state of the service
        private string _state;

        // true if there is internet connectivity, false if not.
        private bool _hasInternet;

        // To detect redundant calls
        private bool disposedValue = false;

              /// <summary>
        /// Initializes a new instance of the <see cref="ServerTimeService"/> class.
        /// </summary>
        /// <param name="hasInternet">true if the client has internet connectivity, false otherwise.</param>
        /// <param name="dateTimeParser">The idatetimeparser to use.</param>
        /// <param name="connection">the iconnection sevice to use.</param>
        /// <param name="streamResponse">the response stream to use.</param>
        /// <exception cref="ArgumentNullException">thrown if one of the parameters is null.</exception>
        public ServerTimeService(bool hasInternet, IDateTimeParser dateTimeParser, IConnection connection, IStreamResponse streamResponse)
        {
            if(dateTimeParser == null)
            {
                throw new ArgumentNullException("dateTimeParser");
            }
            if(connection == null)
            {
                throw new ArgumentNullException("_connection");
            }
            if(streamResponse == null)
            {
                throw new ArgumentNullException("_streamResponse");
            }
            _dateTimeParser = dateTimeParser;
            _connection = connection;
            _streamResponse = streamResponse;
            _hasInternet = hasInternet;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerTimeService"/> class.
        /// </summary>
        /// <param name="internetConnectivity">the IInternetConnectivity to use.</param>
        /// <param name="dateTimeParser">The idatetimeparser to use.</param>
        /// <param name="connection">the iconnection sevice to use.</param>
        /// <param name="streamResponse">the response stream to use.</param>
        /// <exception cref="ArgumentNullException">thrown if one of the parameters is null.</exception>
         public ServerTimeService(IInternetConnectivity internetConnectivity, IDateTimeParser dateTimeParser, IConnection connection, IStreamResponse streamResponse)
        {
            if(internetConnectivity == null)
            {
                throw new ArgumentNullException("internetConnectivity");
            }
            if(dateTimeParser == null)
            {
                throw new ArgumentNullException("dateTimeParser");
            }
            if(connection == null)
            {
                throw new ArgumentNullException("_connection");
            }
            if(streamResponse == null)
            {
                throw new ArgumentNullException("_streamResponse");
            }
            _internetConnectivity = internetConnectivity;
            _dateTimeParser = dateTimeParser;
            _connection = connection;
            _streamResponse = streamResponse;
            // The connectivity check runs once, here in the constructor, so a change in network
            // state after construction is not seen by GetServerTime.
            _hasInternet = _internetConnectivity.HasInternetConnectivity();
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="ServerTimeService"/> class.
        /// </summary>
        ~ServerTimeService()
        {
            // Do not change this code. Put clean-up code in Dispose(false)
            Dispose(false);
        }

        /// <summary>
        /// Gets the exact server time.
        /// </summary>
        /// <param name="callback">The callback to call when the current server time is obtained.</param>
        public void GetServerTime(Action<DateTime, string> callback)
        {
            // If no connection or parse happens, the callback receives default(DateTime).
            var time = new DateTime();
            // The state is reset on every call, so an error from an earlier call does not carry
            // over.
            _state = Succes;
            if(!_hasInternet)
            {
                _state = NoInternetConnectivity;
            }
            if(_hasInternet)
            {
                // The connection calls this lambda only after a successful connect, so when
                // Connect fails, the error is read after Connect returns and time stays at its default value.
                _connection.Connect(NetworkStream => { 
                    var stream = NetworkStream;
                    // Error is compared to the empty string, so an error left by an earlier call
                    // on the same connection is reported here too.
                    if(_connection.Error != string.Empty)
                    {
                        _state = _connection.Error;
                    }
                    var service = _streamResponse;
                    var response = service.GetResponse(stream);
                    time = _dateTimeParser.ParseDate(response);
                } );
                if(!string.IsNullOrEmpty(_connection.Error))
                {
                    _state = _connection.Error;
                }
            }
            if(callback != null)
            {
                // The callback runs after Connect has returned; TcpConnection invokes the lambda
                // on the calling thread, so time is already set at this point.
                callback(time, _state);
            }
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
                    // This field is null when the bool constructor was used, so it is only
                    // disposed when it is present.
                    if(_internetConnectivity != null)
                    {
                        _internetConnectivity.Dispose();
                    }
                    // The connection and stream reader passed in are owned here and disposed
                    // together with this service.
                    _connection.Dispose();
                    _streamResponse.Dispose();
                }

                // No Unmanaged resources

                // no large fields:
                _dateTimeParser = null;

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
    }
}
