using UnityEngine;

namespace WelbeVel.MoreGames
{
    /// <summary>
    /// Struct containing all required data for a AdBanner.
    /// </summary>
    public struct AdBannerData
    {
        /// <summary>
        /// This is a mutable struct, so editing a copy, such as one returned by a property, leaves
        /// the stored value unchanged.
        /// </summary>
        public string BundleID;
        public string Name;
        public string MarketLink;
        public string IconURL;
        public string ImageURL;
        public int AdID;
        public bool IsFeatured;
        public string InstallMessage;
        public Color ButtonColor;
        public Color ButtonTextColor;
        public string UpdateMessage;
    }
}
