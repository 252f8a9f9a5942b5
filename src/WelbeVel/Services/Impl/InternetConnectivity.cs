namespace WelbeVel.Services.Impl
{
    using System;
    using Api;
    /// <summary>
    /// A class that is used to check for internet connectivity.
    /// </summary>
    public class InternetConnectivity : IInternetConnectivity
    {
        // The url to check the internet connectivity.
        private const string Google = "http://google.com";

        // used to check whether the downloaded html is from a valid webpage.
        private const string Schema = "schema.org/WebPage";

        // The IHTMLService to use.
        private readonly IHTML _htmlService;

        // The url to check for.
        private readonly string _url;

        // to detect redundant calls
        private bool disposedValue = false;

        /// <summary>
        /// intializes a new instance of the class <see cref="InternetConnectivity"/> class.
        /// The default url is http://google.com.
        /// </summary>
        /// <param name="htmlService">the IHTMLService to use to download the string.</param>
        public InternetConnectivity(IHTML htmlService) : this(htmlService, Google)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InternetConnectivity"/> class.
        /// </summary>
        /// <param name="htmlService">the IHTMLService to use to download the string.</param>
        /// <param name="url">the url wich need to be checked..</param>
        public InternetConnectivity(IHTML htmlService, string url)
        {
            // Both arguments are checked here because the shorter constructor forwards to this
            // one, so a null service or url fails at construction instead of on the first check.
            if(htmlService == null)
            {
                throw new ArgumentNullException("htmlService");
            }
            if(url == null)
            {
                throw new ArgumentNullException("url");
            }
            _htmlService = htmlService;
            _url = url;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="InternetConnectivity"/> class.
        /// </summary>
        ~InternetConnectivity()
        {
            // Do not change this code. Put clean-up code in Dispose(false)
            Dispose(false);
        }

        /// <summary>
        /// Checks for internet connectivity.
        /// </summary>
        /// <returns>True when there is internet connectivity, false if no connectivity is found.</returns>
        public bool HasInternetConnectivity()
        {
            // An empty string counts as no connection; a non-empty page still has to carry the
            // schema marker below.
            var result = _htmlService.GetHTML(_url);
            if(result == string.Empty)
            {
                return false;
            }
            // A page that comes back without the schema marker, such as a login or gateway page
            // put in front of the real site, is treated as having no connectivity.
            if(!result.Contains(Schema))
            {
                return false;
            }
            return true;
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
                    // This instance owns the html service it was given and disposes it, so the
                    // caller must not keep using that service afterwards.
                    _htmlService.Dispose();
                }

                // No Unmanaged resources

                // No Large fields 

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
            // Dispose has already released the owned service, so the finalizer is not needed any
            // more.
            GC.SuppressFinalize(this);
        }
    }
}
