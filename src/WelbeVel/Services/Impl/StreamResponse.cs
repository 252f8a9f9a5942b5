namespace WelbeVel.Services.Impl
{
    using System;
    using System.IO;
    using Api;

    /// <summary>
    /// Class that reads a stream.
    /// </summary>
    public class StreamResponse : IStreamResponse
    {
        // The stream to read from.
        private Stream _stream;

        // To detect redundant calls
        private bool disposedValue = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamResponse"/> class.
        /// </summary>
        public StreamResponse()
        {

        }

        /// <summary>
        /// Finalizes an instance of the <see cref="StreamResponse"/> class.
        /// </summary>
        ~StreamResponse()
        {
            // Do not change this code. Put clean-up code in Dispose(false)
            Dispose(false);
        }

        /// <summary>
        /// Gets the response of the stream.
        /// </summary>
        /// <param name="stream">the stream to read from.</param>
        /// <returns>A string that represents the content of the stream.</returns>
        public string GetResponse(Stream stream)
        {
            // The stream is kept in a field so that Dispose can close it later as well.
            SetStream(stream);
            var content = string.Empty;
            // Disposing the reader also closes the passed stream, so the stream cannot be read
            // again after this call.
            using (StreamReader reader = new StreamReader(_stream))
            {
                 content = reader.ReadToEnd();
            }
            return content;
        }

        /// <summary>
        /// Sets the stream object to the provided stream.
        /// </summary>
        /// <param name="stream">the stream to read from.</param>
        /// <exception cref="ArgumentNullException">thrown when the stream is null.</exception>
        private void SetStream(Stream stream)
        {
            if(stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            _stream = stream;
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
                if(disposing && _stream != null)
                {
                    // Only the stream from the last GetResponse call is closed; if GetResponse was
                    // never called, nothing is closed.
                    _stream.Close();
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
    }
}
