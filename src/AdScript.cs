/*
 * Sets up banner and interstitial ads from several networks, picks which network shows each
 * interstitial, and opens the store page for rating. RequestInterstitial has to run before
 * ShowInterstitialAds. It creates the AdMob interstitial, starts the Heyzap, Vungle and Leadbolt
 * sessions that ShowInterstitialAds queries, and restores the rotation counter.
 * ShowInterstitialAds moves that counter forward and saves it in PlayerPrefs so the rotation
 * carries over between sessions. The counter's value picks a network, and other networks are tried
 * when the chosen one has nothing ready.
 */
using UnityEngine;
using GoogleMobileAds.Api;
using System;
using System.Collections.Generic;
using Heyzap;
using AppTrackerUnitySDK;

public sealed class MonoPInvokeCallbackAttribute : Attribute
{
    public MonoPInvokeCallbackAttribute(Type type) { }
}

public class AdScript : MonoBehaviour {
	public InterstitialAd adMobInterstitial;
	int adsValue;

	string admobBannerKey = "ADMOB_BANNER_UNIT_ID";
	string admobInterstitialKey = "ADMOB_INTERSTITIAL_UNIT_ID";
	string VungleAppId = "VUNGLE_APP_ID";
	string VunglePlacementId = "VUNGLE_PLACEMENT_ID";
	/// <summary>
	/// This is the number of rotation slots, so counter values run from 0 to 5 and AdMob takes
	/// slots 0, 2 and 4.
	/// </summary>
	int MAX_ADS_NET = 6;
	string appPackageName = "com.cyvifen.fruitslotarcade";
	string HeyZapId = "HEYZAP_PUBLISHER_ID";
	string leadboltKey = "LEADBOLT_API_KEY";

	public void RequestBanner()
	{
		BannerView bannerView = new BannerView(admobBannerKey, AdSize.SmartBanner, AdPosition.Top);
		// Create an empty ad request.
		AdRequest request = new AdRequest.Builder().Build();
		// Load the banner with the request.
		bannerView.LoadAd(request);
		bannerView.Show ();
	}

	public void RequestInterstitial()
	{
		adMobInterstitial = new InterstitialAd(admobInterstitialKey);
		adMobInterstitial.LoadAd(new AdRequest.Builder().Build()); 

		HeyzapAds.Start(HeyZapId, HeyzapAds.FLAG_NO_OPTIONS);

        //ADS Vungle
        Dictionary<string, bool> dictionary = new Dictionary<string, bool>();
        dictionary.Add(VunglePlacementId, false);
        // Vungle.init takes an array of placement ids, so the keys are copied out; with the single
        // entry added above, the array has length 1.
        string[] placements = new string[dictionary.Keys.Count];
        dictionary.Keys.CopyTo(placements, 0);
        Vungle.init(VungleAppId, placements);
        Vungle.loadAd(VunglePlacementId);

		//Leadbolt
		AppTrackerAndroid.startSession(leadboltKey, true);
		AppTrackerAndroid.loadModuleToCache("inapp");

		// A random slot is used only when no value has been saved; Random.Range with int arguments
		// excludes the upper bound, giving 0 to 5.
		adsValue = PlayerPrefs.GetInt("adsValue", UnityEngine.Random.Range(0, MAX_ADS_NET));
	}

	public void ShowInterstitialAds()
	{
		// The counter moves before it is used, so a saved 5 becomes 0 and an AdMob interstitial is
		// tried.
		adsValue = (adsValue + 1) % MAX_ADS_NET;
		PlayerPrefs.SetInt ("adsValue", adsValue);
		switch (adsValue) {
		case 0:
		case 2:
		case 4:
			if (adMobInterstitial.IsLoaded())
			 adMobInterstitial.Show();
			break;
		case 1:
            if (HZInterstitialAd.IsAvailable())
                HZInterstitialAd.Show();
            else if (Vungle.isAdvertAvailable(VunglePlacementId))
                Vungle.playAd(VunglePlacementId);
            // When the AdMob interstitial is not ready it is reloaded, so a later AdMob slot can
            // show it.
            if (!adMobInterstitial.IsLoaded()) adMobInterstitial.LoadAd (new AdRequest.Builder().Build());
			break;
		case 3:
			// Leadbolt is tried first in this slot, and its module is cached again below for the
			// next time slot 3 comes round.
			if (AppTrackerAndroid.isAdReady("inapp")){
				AppTrackerAndroid.loadModule("inapp");
			}
			else if (HZInterstitialAd.IsAvailable())
				HZInterstitialAd.Show();
			else if (Vungle.isAdvertAvailable(VunglePlacementId))
				Vungle.playAd(VunglePlacementId);
			if (!adMobInterstitial.IsLoaded()) adMobInterstitial.LoadAd (new AdRequest.Builder().Build());
			AppTrackerAndroid.loadModuleToCache("inapp");
			break;
		case 5:
			if (Vungle.isAdvertAvailable(VunglePlacementId))
				Vungle.playAd(VunglePlacementId);
			else if (HZInterstitialAd.IsAvailable())
				HZInterstitialAd.Show();
			if (!adMobInterstitial.IsLoaded()) adMobInterstitial.LoadAd (new AdRequest.Builder().Build());
			break;
		default:
			break;
		}
	}
	#region Google+ Play services data

		public void UpdateHighScore (int bestScore) 
		{
		}

	    public void StartPlayGameServices() 
	    {
	    }

		void LogIn () 
		{
		}
	#endregion

	public void ButtonRateTouch ()
	{
		try {
			Application.OpenURL("market://details?id=" + appPackageName);
		} catch {
			Application.OpenURL("https://play.google.com/store/apps/details?id=" + appPackageName);
		}
	}
}
