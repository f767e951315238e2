/*
 * Platform calls for starting the SDK with an app id and for app-wide audio volume and mute.
 */
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    public interface IMobileAdsClient
    {
      void Initialize(string appId);   void SetApplicationVolume(float volume);   void SetApplicationMuted(bool muted);
    }
}
