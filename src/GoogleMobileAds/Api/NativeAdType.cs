namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The types of native ads container.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// AdMob custom native template.
        /// </summary>
        CustomTemplate
    }
}
