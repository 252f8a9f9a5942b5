namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents the gender passed into an AdRequest.
    /// </summary>
    public enum Gender
    {
        /// The gender is unknown.
        Unknown,

        /// The gender is male.
        Male,

        /// The gender is female.
        Female
    }

    /// <summary>
    /// Defines native ad formats.
    /// </summary>
    public enum NativeAdType
    {
        /// This is a custom native ad with a custom template.
        CustomTemplate
    }
}
