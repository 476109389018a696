// Stand-in for the Prime31 AdMob Android plug-in (AdMobAndroid, AdMobAndroidManager,
// AdMobAndroidAd, AdMobAdPlacement): no ads are fetched; it keeps the banner's state, logs each
// change, and answers a banner or interstitial request through AdMobAndroidManager's events on the
// next frame, as the plug-in would.
using System;
using UnityEngine;

public enum AdMobAndroidAd
{
	smartBanner
}

public enum AdMobAdPlacement
{
	TopLeft,
	BottomCenter
}

public static class AdMobAndroidManager
{
	public static Action receivedAdEvent;
	public static Action<string> failedToReceiveAdEvent;
	public static Action interstitialReceivedAdEvent;
	public static Action<string> interstitialFailedToReceiveAdEvent;
}

public static class AdMobAndroid
{
	static bool banner;
	static bool interstitialLoaded;

	internal static void Reset()
	{
		banner = false;
		interstitialLoaded = false;
		AdMobAndroidManager.receivedAdEvent = null;
		AdMobAndroidManager.failedToReceiveAdEvent = null;
		AdMobAndroidManager.interstitialReceivedAdEvent = null;
		AdMobAndroidManager.interstitialFailedToReceiveAdEvent = null;
	}

	/// <summary>
	/// Ignores the unit id and ad type and always succeeds, so failedToReceiveAdEvent is never
	/// raised, unlike the plug-in, whose requests can fail.
	/// </summary>
	public static void createBanner(string unitId, AdMobAndroidAd type, AdMobAdPlacement placement)
	{
		banner = true;
		Debug.Log("AdMob: banner created at " + placement);
		Received();
	}

	public static void destroyBanner()
	{
		banner = false;
		Debug.Log("AdMob: banner destroyed");
	}

	public static void hideBanner(bool shouldHide)
	{
		if (banner)
		{
			Debug.Log(shouldHide ? "AdMob: banner hidden" : "AdMob: banner shown");
		}
	}

	public static void refreshAd()
	{
		if (banner)
		{
			Debug.Log("AdMob: banner refreshed");
			Received();
		}
	}

	/// <summary>
	/// Likewise always loads, so interstitialFailedToReceiveAdEvent is never raised.
	/// </summary>
	public static void requestInterstital(string unitId)
	{
		Debug.Log("AdMob: interstitial requested");
		Host.Later(delegate
		{
			interstitialLoaded = true;
			if (AdMobAndroidManager.interstitialReceivedAdEvent != null)
			{
				AdMobAndroidManager.interstitialReceivedAdEvent();
			}
		});
	}

	public static void displayInterstital()
	{
		if (interstitialLoaded)
		{
			interstitialLoaded = false;
			Debug.Log("AdMob: interstitial shown");
		}
	}

	static void Received()
	{
		Host.Later(delegate
		{
			if (AdMobAndroidManager.receivedAdEvent != null)
			{
				AdMobAndroidManager.receivedAdEvent();
			}
		});
	}
}
