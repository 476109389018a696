/*
 * Wraps the Android ad plugin in static calls whose state lives in static flags. Init hooks four
 * plugin events once, and the banner and interstitial entry points call it first when it has not
 * yet run. fBannerCreated decides whether showing a banner means creating a top banner or just
 * unhiding it, and DestroyBanner clears that flag. An interstitial is requested first and then
 * shown from the received callback, with fProcessing true while the request is pending.
 */
using System;
using UnityEngine;

public class MyAdMobManager : MonoBehaviour
{
    public static bool fInited = false;

    // Use this for initialization
    void Start()
    {
    }

    public static void Init()
    {
        // The guard keeps the handlers from being added again; a second subscription would make
        // each callback run twice.
        if (fInited) return;

        fInited = true;
        AdMobAndroidManager.receivedAdEvent += ADSuccess;
        AdMobAndroidManager.failedToReceiveAdEvent += ADFailed;

        AdMobAndroidManager.interstitialReceivedAdEvent += InterstitialRecievedSuccess;
        AdMobAndroidManager.interstitialFailedToReceiveAdEvent += InterstitialFailedToReceivAdEvent;
    }

    /// <summary>
    /// Shared by the top and bottom banners; set before the plugin call and cleared only by
    /// DestroyBanner.
    /// </summary>
    public static bool fBannerCreated;
    public static void CreateBannerTop()
    {
        if (!fInited)
        {
            Init();
        } 

        // An existing banner gets a new ad instead of a second banner.
        if (fBannerCreated)
        {
            AdMobAndroid.refreshAd();
            return;
        }

        fBannerCreated = true;
        AdMobAndroid.createBanner("ca-app-pub-0000000000000000/0000000000", AdMobAndroidAd.smartBanner, AdMobAdPlacement.TopLeft);
    }

    public static void CreateBannerBottom()
    {
        if (!fInited)
        {
            Init();
        }

        fBannerCreated = true;
        AdMobAndroid.createBanner("ca-app-pub-0000000000000000/0000000000", AdMobAndroidAd.smartBanner, AdMobAdPlacement.BottomCenter);
    }

    public static void ShowBanner()
    {
        if (!fBannerCreated)
        {
            CreateBannerTop();
            return;
        }

        AdMobAndroid.hideBanner(false);
    }

    public static void HideBanner()
    {

        if (!fBannerCreated)
            return;

        AdMobAndroid.hideBanner(true);

    }

    public static void DestroyBanner()
    {
        AdMobAndroid.destroyBanner();
        fBannerCreated = false;
    }

    public static void RefreshAD()
    {
        if (!fInited)
            return;
        
        if (!fBannerCreated)
            return;
        
        AdMobAndroid.refreshAd();
    }

    public static void ADSuccess()
    {

    }

    public static void ADFailed(string error)
    {

    }
    
    public static bool fProcessing;
    public static int ShowTimes;    
    public static void ShowInterstital()
    {
        if (!fInited)
        {
            Init();
        }

        fProcessing = true;
        AdMobAndroid.requestInterstital("ca-app-pub-0000000000000000/1111111111");
    }
    
    public static void InterstitialRecievedSuccess()
    {
        // The ad is displayed only once the load has succeeded, so ShowInterstital itself shows
        // nothing.
        AdMobAndroid.displayInterstital();
        fProcessing = false;
    }
    
    public static void InterstitialFailedToReceivAdEvent(string error)
    {
        fProcessing = false;
        ConstValue.ADFullShowTimes--;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
