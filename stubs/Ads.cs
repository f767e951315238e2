// Stand-ins for the ad SDKs that AdScript calls: Google Mobile Ads (AdMob), Heyzap, Vungle and
// Leadbolt's AppTracker. Nothing is fetched: an ad is ready after its load call and used up by its
// show, and each show prints one line naming the network.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
	public enum AdPosition
	{
		Top
	}

	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize ();
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build ()
			{
				return new AdRequest ();
			}
		}
	}

	public class BannerView
	{
		bool loaded;

		/// <summary>
		/// The ad unit id, size and position are ignored in this stub, whereas Google Mobile Ads
		/// uses them to request and place the banner.
		/// </summary>
		public BannerView (string adUnitId, AdSize adSize, AdPosition position)
		{
		}

		public void LoadAd (AdRequest request)
		{
			loaded = true;
		}

		public void Show ()
		{
			if (loaded)
				Console.WriteLine ("ad: AdMob banner");
		}
	}

	public class InterstitialAd
	{
		bool loaded;

		public InterstitialAd (string adUnitId)
		{
		}

		public void LoadAd (AdRequest request)
		{
			loaded = true;
		}

		public bool IsLoaded ()
		{
			return loaded;
		}

		public void Show ()
		{
			if (loaded)
				Console.WriteLine ("ad: AdMob interstitial");
			loaded = false;
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
	}

	public class CustomNativeEventArgs : EventArgs
	{
	}
}

namespace Heyzap
{
	public static class HeyzapAds
	{
		public const int FLAG_NO_OPTIONS = 0;

		// Starting the SDK fetches its interstitial.
		public static void Start (string publisherId, int flags)
		{
			HZInterstitialAd.available = true;
		}
	}

	public static class HZInterstitialAd
	{
		internal static bool available;

		public static bool IsAvailable ()
		{
			return available;
		}

		public static void Show ()
		{
			if (available)
				Console.WriteLine ("ad: Heyzap interstitial");
			available = false;
		}
	}
}

public static class Vungle
{
	static readonly HashSet<string> loaded = new HashSet<string> ();

	public static void init (string appId, string[] placements)
	{
	}

	public static void loadAd (string placementId)
	{
		loaded.Add (placementId);
	}

	public static bool isAdvertAvailable (string placementId)
	{
		return loaded.Contains (placementId);
	}

	public static void playAd (string placementId)
	{
		if (loaded.Remove (placementId))
			Console.WriteLine ("ad: Vungle");
	}
}

namespace AppTrackerUnitySDK
{
	public static class AppTrackerAndroid
	{
		static readonly HashSet<string> cached = new HashSet<string> ();

		public static void startSession (string apiKey, bool registerPush)
		{
		}

		public static void loadModuleToCache (string location)
		{
			cached.Add (location);
		}

		public static bool isAdReady (string location)
		{
			return cached.Contains (location);
		}

		public static void loadModule (string location)
		{
			if (cached.Remove (location))
				Console.WriteLine ("ad: Leadbolt");
		}
	}
}
