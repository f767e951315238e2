/*
 * Ad loader contract: LoadAd starts a request, whose outcome arrives through the failure or
 * custom-native-loaded event.
 */
using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    public interface IAdLoaderClient
    {
      event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;   event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;   void LoadAd(AdRequest request);
    }
}
