// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): the types src's own GoogleMobileAds.Common interfaces name; plain, no ad is loaded.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }
}
