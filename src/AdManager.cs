/*
 * Holds ad network settings and shows AdColony videos and rewarded video offers, Chartboost
 * interstitials and AdMob banners, plus an in-app review prompt. Initialize must run first,
 * because it configures each network with the Android IDs, hooks the callbacks and creates the
 * cached-tag list. AttemptShowAd is the main entry: it checks games played and device age, then
 * picks an AdColony video or a Chartboost interstitial for the tag. Showing a video mutes audio
 * and shows the connecting overlay, and showing an interstitial pauses game time. The matching
 * completion callback undoes this. Static flags and the cached-tag list are shared by every
 * caller.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AdManager : MonoBehaviour
{
	#region CONSTANTS
	public const int AD_COUNT_VIDEO = 5;
    /// <summary>
    /// Minimum GamesPlayed stat before AttemptShowAd proceeds; at 0 only a negative count would
    /// stop an ad.
    /// </summary>
    public const int AD_GAMES_TOTAL = 0;
	public const int AD_COUNT_RATE  = 4;
	
	//IOS///////////////////////
	public const string ADC_APPID_IOS = "YOUR_ADCOLONY_APP_ID_IOS";
	public const string ADC_ZONEID_IOS = "YOUR_ADCOLONY_ZONE_ID_IOS";
	public const string ADC_SECID_IOS = "YOUR_ADCOLONY_V4VC_SECRET_IOS";
	
	public const string CB_APPID_IOS = "YOUR_CHARTBOOST_APP_ID_IOS";
	public const string CB_APPSIG_IOS = "YOUR_CHARTBOOST_APP_SIGNATURE_IOS";
	/////////////////////////////
	
	//AND////////////////////////
	public const string ADC_APPID_AND = "YOUR_ADCOLONY_APP_ID_ANDROID";
	public const string ADC_ZONEID_AND = "YOUR_ADCOLONY_ZONE_ID_ANDROID";
	public const string ADC_SECID_AND = "YOUR_ADCOLONY_V4VC_SECRET_ANDROID";
	
	public const string CB_APPID_AND = "YOUR_CHARTBOOST_APP_ID_ANDROID";
	public const string CB_APPSIG_AND = "YOUR_CHARTBOOST_APP_SIGNATURE_ANDROID";
	/////////////////////////////
	
	//AMZ////////////////////////
	public const string ADC_APPID_AMZ = "YOUR_ADCOLONY_APP_ID_AMAZON";
	public const string ADC_ZONEID_AMZ = "YOUR_ADCOLONY_ZONE_ID_AMAZON";
	public const string ADC_SECID_AMZ = "YOUR_ADCOLONY_V4VC_SECRET_AMAZON";
	
	public const string CB_APPID_AMZ = "YOUR_CHARTBOOST_APP_ID_AMAZON";
	public const string CB_APPSIG_AMZ = "YOUR_CHARTBOOST_APP_SIGNATURE_AMAZON";
	/////////////////////////////
	
	public const string ADMOB_PUBID 			= "YOUR_ADMOB_PUBLISHER_ID";
	
	public const string ADMOB_BANNERID_IOS 		= "YOUR_ADMOB_BANNER_ID_IOS";
	public const string ADMOB_BANNERID_AND 		= "YOUR_ADMOB_BANNER_ID_ANDROID";
	
	public static readonly string[] ADMOB_TEST_IDS = new string[] {"YOUR_TEST_DEVICE_ID_1", "YOUR_TEST_DEVICE_ID_2"};
	#endregion /////////////
	
	#region VARIABLES / ATTRIBUTES - Static
	/// <summary>
	/// True while an AdColony video or offer plays: set when it starts, cleared by its completion
	/// callback or by a failed start.
	/// </summary>
	private static bool _adActive = false;
	
	private static bool _oldDevice = false;
	private static bool _reallyOldDevice = false;
	
	private static int _adCount = 0;
	
	public static bool AdActive{get{return _adActive;}}
	
	public static bool OldDevice{get{return _oldDevice;}}
	public static bool ReallyOldDevice{get{return _reallyOldDevice;}}
	
	/// <summary>
	/// Reset to 0 by Initialize.
	/// </summary>
	public static int AdCount{get{return _adCount; } set{_adCount = value;}}
	



	#endregion /////////////////////////
	#region IMPLEMENTATION - Internal
	//Chatboost caching
	private static List<CBLocation> _cachedTags;
	
	/// <summary>
	/// Must run before any show or cache call, since it creates _cachedTags. AdColony callbacks are
	/// assigned rather than added, so they replace any handler already set there.
	/// </summary>
	public void Initialize()
	{
		_adCount = 0;
		
		_cachedTags = new List<CBLocation>();
 		
		AdColony.OnVideoFinished  = OnAdComplete_AdColonyVideo;
		AdColony.OnV4VCResult	  = OnAdComplete_AdColonyVideoOffer;
		
        Debug.Log("Configuring AdColony - " + ADC_APPID_AND + " @@@ " + ADC_ZONEID_AND);
        // Every platform is configured here with the Android constants.
        AdColony.Configure(GameManager.Version, ADC_APPID_AND, new string[]{ADC_ZONEID_AND});
		
		ChartboostAndroid.setImpressionsUseActivities(true);
		ChartboostAndroid.init(CB_APPID_AND, CB_APPSIG_AND, true);

		Chartboost.didFailToCacheInterstitialEvent 	+= didFailToLoadInterstitialEvent;
		Chartboost.didFinishInterstitialEvent 		+= didCloseInterstitialEvent;
		Chartboost.didCacheInterstitialEvent 		+= didCacheInterstitialEvent;
		
		//INITIALIZE ADMOB
		AdMob.setTestDevices(ADMOB_TEST_IDS);
		AdMob.init(ADMOB_PUBID, ADMOB_PUBID, true);

		AdMob.receivedAdEvent 			+= AdMobDidReceiveAd;
		AdMob.failedToReceiveAdEvent 	+= AdMobReceiveAdFailed;	
	}
	#endregion /////////////////////////
	
	#region IMPLEMENTATION - RateUs
	public static void AttemptShowRateUs()
	{
		Debug.Log("Attempting to show RateUs");
		
		// Title and message are localized at the moment of the call.
		EtceteraAndroid.askForReview(2, 2, 48, Localization.Localize("RateUsTitle"), Localization.Localize("RateUsMessage"), false);
	}
	#endregion /////////////////////////
	
	#region IMPLEMENTATION - AdColony
	public static void AttemptShowAd(CBLocation tag, bool video = false)
	{
		// The games-played gate runs before the device checks, so either can stop the ad.
		if(GameManager.Instance.SaveData.GetStat((int)PlayerSaveData.StatType.GamesPlayed) < AD_GAMES_TOTAL)
		{
			Debug.Log("MORE GAMES NEED TO BE COMPLETED BEFORE ADS SHOW UP!");
			return;
		}
		
		if(ReallyOldDevice)
		{
			Debug.Log("Don't Show Ad, they can't handle it!");
			return;
		}
		
        if(video && !_reallyOldDevice)
        {
			ShowAd_AdColonyVideo();
        }
        else
        {
			// HomeScreen and GameOver are shown under their own tag; every other tag falls back to
			// CBLocation.Default and so shares one cached interstitial.
			switch(tag)
			{
				case CBLocation.HomeScreen: ShowAd_ChartboostAd(tag); 	    break;
                case CBLocation.GameOver:   ShowAd_ChartboostAd(tag); 	break;
				default:					ShowAd_ChartboostAd(); 		break;
			}
        }
	}

	/// <summary>
	/// Audio is muted and the overlay shown before the show call. If it fails, both are undone
	/// here; otherwise OnAdComplete_AdColonyVideo undoes them when the video ends. The zone appears
	/// only in the log.
	/// </summary>
	public static void ShowAd_AdColonyVideo()
	{
		string zone = ADC_ZONEID_AND;
		
		if(AdColony.IsVideoAvailable())
		{
			AudioManager.Instance.MuteAd(true);
			Debug.Log("Play AdColony Video");
			UIManager.Instance.ShowConnecting(true);
			if(AdColony.ShowVideoAd())
			{
				_adActive = true;
				Debug.Log("Play video success!");
			}
			else
			{
				Debug.LogWarning("Failed to show video ad.");
				UIManager.Instance.ShowConnecting(false);
				AudioManager.Instance.MuteAd(false);
			}
		}
		else
		{
			Debug.Log("Ad Colony Video Not Available: " + zone);
		}
	}
	
	/// <summary>
	/// With prePopup the offer goes through OfferV4VC, whose result is not checked, so the flag,
	/// overlay and mute stay until the completion callback. Without it, a failed ShowV4VC rolls all
	/// three back at once. If no offer is available, the failure popup shows instead.
	/// </summary>
	public static void ShowAd_AdColonyVideoOffer(bool prePopup, bool postPopup)
	{
		string zone = ADC_ZONEID_AND;
		
		if(AdColony.IsV4VCAvailable(zone))
		{
			Debug.Log("Play AdColony Video Offer");
			AudioManager.Instance.MuteAd(true);
			_adActive = true;
			UIManager.Instance.ShowConnecting(true);
			
			if(prePopup)
			{
				AdColony.OfferV4VC(postPopup, zone);
			}
			else
			{
				if(AdColony.ShowV4VC(postPopup, zone))
				{
					Debug.Log("AdColony playing video offer.");
				}
				else
				{
					_adActive = false;
					Debug.LogWarning("Failed to play AdColony Video Offer.");
					UIManager.Instance.ShowConnecting(false);
					AudioManager.Instance.MuteAd(false);
				}
			}
		}
		else
		{
			Debug.Log("Ad Colony Video Offer Not Available: " + zone);
			UIManager.Instance.ShowPopup("PopupVideoFailure");
		}
	}
	
	/// <summary>
	/// Runs whether or not the video finished, restoring the state ShowAd_AdColonyVideo set.
	/// </summary>
	private void OnAdComplete_AdColonyVideo(bool finished)
	{
		Debug.Log("OnAdComplete - AdColonyVideo");
		
		_adActive = false;
		
		UIManager.Instance.ShowConnecting(false);
		AudioManager.Instance.MuteAd(false);
	}
	
	// Handle v4vc success/failure and ad completion.
	//	success (bool) this is true if the virtual goods were awarded.
	//	name (string) the name of the virtual good awarded.
	//	amount (int) the amount of the virtual good awarded.
	private void OnAdComplete_AdColonyVideoOffer(bool success, string name, int amount)
	{
		Debug.Log("OnAdComplete - Ad Colony Video Offer");
		
		_adActive = false;
		
		UIManager.Instance.ShowConnecting(false);	
		AudioManager.Instance.MuteAd(false);	
			
		if(success)
		{
			Debug.Log("AdColony V4VC Success: " + amount + " " + name);

			// Saved right after adding so the awarded retries are on disk before the retry display
			// is refreshed.
			GameManager.Instance.SaveData.Retries += amount;
			GameManager.Instance.SaveData.SaveToFile();
			UIManager.Instance.UpdateRetries();
		}
		else
		{
			Debug.Log("AdColony V4VC Failed");
		}
	}
	
	#endregion /////////////////////////
	#region IMPLEMENTATION - Chartboost
	/// <summary>
	/// Requests an interstitial unless the tag is already listed; the tag is added only when
	/// didCacheInterstitialEvent confirms the cache.
	/// </summary>
	public static void CacheAd_ChartboostAd(CBLocation tag = CBLocation.Default)
	{
		if(ReallyOldDevice)
		{
			Debug.Log("Don't Cache Ad, they can't handle it!");
			return;
		}
		
		if(_cachedTags.Contains(tag))
		{
			return;	
		}
		
		Debug.Log("Caching Ad - Chartboost: " +  tag);
		Chartboost.cacheInterstitial(tag);
	}
	
	public static void ShowAd_ChartboostAd(CBLocation tag = CBLocation.Default)
	{
		Debug.Log("Showing Ad - Chartboost: " +  tag);
		
		// Nothing happens when no interstitial is cached for the tag.
		if(Chartboost.hasCachedInterstitial(tag))
		{
			if(_cachedTags.Contains(tag))
			{
				// Removing the tag lets the next CacheAd_ChartboostAd call request a fresh
				// interstitial.
				_cachedTags.Remove(tag);	
			}
			
			Chartboost.showInterstitial(tag);
			// Game time stays frozen while the interstitial is up; didCloseInterstitialEvent sets
			// it back.
			Time.timeScale = 0.0f;
		}
	}
	
	private void didFailToLoadInterstitialEvent(CBLocation s)
	{
		Debug.Log("Failed to Load Interstitial: " + s);
	}
	
	private void didCloseInterstitialEvent(string s)
	{
		Debug.Log("Closed interstitial: " +  s);
		// Restores speed 1, not whatever scale was in effect before the ad.
		Time.timeScale = 1.0f;

	}
	
	private void didCacheInterstitialEvent(CBLocation s)
	{
		Debug.Log("Cached Interstitial: " +  s);
		
		_cachedTags.Add(s);
	} 
	#endregion /////////////////////////
	#region IMPLEMENTATION - AdMob
	public static void AttemptShowBanner()
	{		
		Debug.Log("Attempting to Show Banner - START");
		
		// Passes both the iOS and Android banner IDs; the banner is a smart banner placed at the
		// top centre.
		AdMob.createBanner(ADMOB_BANNERID_IOS, ADMOB_BANNERID_AND, AdMobBanner.SmartBanner, AdMobLocation.TopCenter);
		
		Debug.Log("Attempting to Show Banner - END");
	}
	
	public static void AttemptHideBanner()
	{
		Debug.Log("Attempting to HIDE Banner");
		AdMob.destroyBanner();
	}
	
	private void AdMobDidReceiveAd()
	{
		Debug.Log("AdMob Did Receive Ad!");
	}
	
	private void AdMobReceiveAdFailed(string error)
	{
		// A null or empty error logs the NO ERROR message.
		if(error != null && error != string.Empty)
		{
			Debug.Log("AdMob Did NOT Receive Ad - " + error);
		}
		else
		{
			Debug.Log("AdMob Did NOT Receive Ad - NO ERROR");
		}
	}
	#endregion /////////////////////////
	
	#region IMPLEMENTATION - Callbacks
	void OnDestroy()
	{
		// Chartboost handlers are unhooked only when ReallyOldDevice is false; AdMob handlers are
		// always unhooked.
		if(!ReallyOldDevice)
		{
			Chartboost.didFailToCacheInterstitialEvent 	-= didFailToLoadInterstitialEvent;
			Chartboost.didFinishInterstitialEvent 		-= didCloseInterstitialEvent;
			Chartboost.didCacheInterstitialEvent 		-= didCacheInterstitialEvent;
		}
		
		AdMob.receivedAdEvent 			-= AdMobDidReceiveAd;
		AdMob.failedToReceiveAdEvent 	-= AdMobReceiveAdFailed;	
	}
	#endregion /////////////////////////
}
