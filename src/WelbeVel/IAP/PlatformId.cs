using System;

namespace WelbeVel.IAP
{
    /// <summary>
    /// A product's store-specific ID on one platform.
    /// </summary>
    [Serializable]
    public class PlatformId
    {
        public Platform Platform;
        public string Id;
    }
}
