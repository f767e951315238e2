namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The gender of the user.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Unknown is zero, so an unset Gender defaults to it.
        /// </summary>
        Unknown = 0,
        Male = 1,
        Female = 2
    }
}
