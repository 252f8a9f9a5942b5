using System.Collections.Generic;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Custom native template client interface.
    /// </summary>
    public interface ICustomNativeTemplateClient
    {
        /// <summary>
        /// Gets the id of the custom native ad's template.
        /// </summary>
        string GetTemplateId();

        /// <summary>
        /// Gets an image from a CustomNativeTemplateAd's dictionary of images with the specified key.
        /// </summary>
        byte[] GetImageByteArray(string key);

        /// <summary>
        /// Gets the names of all assets that have been loaded for a CustomNativeTemplateAd.
        /// </summary>
        List<string> GetAvailableAssetNames();

        /// <summary>
        /// Gets the value of the specified string asset from the CustomNativeTemplateAd.
        /// </summary>
        string GetText(string key);

        /// <summary>
        /// Notifies the CustomNativeTemplateAd that its image has been clicked.
        /// This method should be called to register a click. Under the hood, the client should manually invoke
        /// performClick.
        /// </summary>
        void PerformClick(string assetName);

        /// <summary>
        /// Records impression of the CustomNativeTemplateAd that the view represents.
        /// </summary>
        void RecordImpression();
    }
}
