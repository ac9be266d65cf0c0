// Stand-in for the ad plugins Chartboost, AdColony, AdMob and Etcetera (not their code): no ad is ever available; each call is logged.
using System;
using UnityEngine;

public enum CBLocation
{
	Default,
	HomeScreen,
	GameOver,
	Pause,
	Retry,
	OnMenuResults,
	Reset,
	LevelComplete,
}

public static class Chartboost
{
	public static event Action<CBLocation> didFailToCacheInterstitialEvent;
	public static event Action<string> didFinishInterstitialEvent;
	/// <summary>
	/// Never raised here, so code waiting for a cached interstitial never runs; the real Chartboost
	/// raises it once an interstitial has loaded.
	/// </summary>
	public static event Action<CBLocation> didCacheInterstitialEvent;

	/// <summary>Answers didFailToCacheInterstitialEvent on a later frame.</summary>
	public static void cacheInterstitial(CBLocation location)
	{
		Debug.Log("[Chartboost] cacheInterstitial " + location);
		PluginDispatcher.Later(() =>
		{
			if (didFailToCacheInterstitialEvent != null)
			{
				didFailToCacheInterstitialEvent(location);
			}
		});
	}

	public static bool hasCachedInterstitial(CBLocation location)
	{
		Debug.Log("[Chartboost] hasCachedInterstitial " + location + ": false");
		return false;
	}

	public static void showInterstitial(CBLocation location)
	{
		Debug.Log("[Chartboost] showInterstitial " + location);
	}
}

public static class ChartboostAndroid
{
	public static void setImpressionsUseActivities(bool useActivities)
	{
		Debug.Log("[Chartboost] setImpressionsUseActivities " + useActivities);
	}

	public static void init(string appId, string appSignature, bool shouldRequestInterstitialsInFirstSession)
	{
		Debug.Log("[Chartboost] init " + appId);
	}
}

public static class AdColony
{
	/// <summary>
	/// This stub never invokes these callbacks, as no video or V4VC offer is ever shown.
	/// </summary>
	public static Action<bool> OnVideoFinished;
	public static Action<bool, string, int> OnV4VCResult;

	public static void Configure(string appVersion, string appId, string[] zoneIds)
	{
		Debug.Log("[AdColony] Configure " + appVersion + " " + appId);
	}

	public static bool IsVideoAvailable()
	{
		Debug.Log("[AdColony] IsVideoAvailable: false");
		return false;
	}

	public static bool ShowVideoAd()
	{
		Debug.Log("[AdColony] ShowVideoAd: false");
		return false;
	}

	public static bool IsV4VCAvailable(string zoneId)
	{
		Debug.Log("[AdColony] IsV4VCAvailable " + zoneId + ": false");
		return false;
	}

	public static void OfferV4VC(bool postPopup, string zoneId)
	{
		Debug.Log("[AdColony] OfferV4VC " + zoneId);
	}

	public static bool ShowV4VC(bool postPopup, string zoneId)
	{
		Debug.Log("[AdColony] ShowV4VC " + zoneId + ": false");
		return false;
	}
}

public enum AdMobBanner
{
	SmartBanner,
}

public enum AdMobLocation
{
	TopCenter,
}

public static class AdMob
{
	/// <summary>
	/// Never raised here, unlike the real AdMob plugin, which raises it when a banner ad loads.
	/// </summary>
	public static event Action receivedAdEvent;
	public static event Action<string> failedToReceiveAdEvent;

	public static void setTestDevices(string[] testDevices)
	{
		Debug.Log("[AdMob] setTestDevices");
	}

	public static void init(string iosPublisherId, string androidPublisherId, bool isTesting)
	{
		Debug.Log("[AdMob] init " + androidPublisherId);
	}

	/// <summary>Answers failedToReceiveAdEvent on a later frame.</summary>
	public static void createBanner(string iosBannerId, string androidBannerId, AdMobBanner type, AdMobLocation location)
	{
		Debug.Log("[AdMob] createBanner " + type + " " + location);
		PluginDispatcher.Later(() =>
		{
			if (failedToReceiveAdEvent != null)
			{
				failedToReceiveAdEvent("No ad available");
			}
		});
	}

	public static void destroyBanner()
	{
		Debug.Log("[AdMob] destroyBanner");
	}
}

public static class EtceteraAndroid
{
	public static void askForReview(int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, bool isAmazonAppStore)
	{
		Debug.Log("[Etcetera] askForReview " + title + ": " + message);
	}
}
