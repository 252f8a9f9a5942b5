using System;

using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// AdLoaderClient interface.
    /// </summary>
    public interface IAdLoaderClient
    {
        /// <summary>
        /// Raised when an ad fails to load into an AdLoaderClient.
        /// </summary>
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        /// <summary>
        /// Raised when an ad from an AdLoaderClient is loaded.
        /// </summary>
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        /// <summary>
        /// Loads a CustomNativeTemplateAd, but does not display it.
        /// </summary>
        void LoadAd(AdRequest request);
    }
}
