/*
 * Drives AdMob interstitial, banner and rewarded-video ads for the game, and reports results back
 * to callers through Action<bool> callbacks. Start loads the ad formats, hooks the shared
 * rewarded-video events and begins a polling coroutine. Ad event handlers only set flags under
 * threadLock. coCheckCallback checks those flags every half second and does the game-side work:
 * invoking the stored callback, resetting GameData.adPlayCount, logging analytics and reloading.
 * Interstitials are also gated by GameData.IsAdsFree and by ConfigManager's play-count and time
 * limits. The banner's wanted visibility is kept in isBannerShow and applied whenever a banner
 * finishes loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG;
using GoogleMobileAds.Api;
using System;
using GoogleMobileAds;

public class AdsManager : DGSingleton<AdsManager>
{
    #region Ads Parameter
    // 광고 호출
    Action<bool> interstitialCallback;

    //Variable
    private DateTime launchTime;
    /// <summary>
    /// Both timestamps are set in Start, and lastAdsTime moves forward only when a shown
    /// interstitial closes. ADS_TIME_LIMIT therefore counts from the last closed interstitial, or
    /// from startup if none has closed.
    /// </summary>
    private DateTime lastAdsTime;

    // Interstitial
    private InterstitialAd adMobInterstitial;

    // Banner Ads
    private BannerView adMobBanner;
    /// <summary>
    /// Records the wanted banner visibility even when no banner exists yet. AdMobBanner_OnAdLoaded
    /// can then show or hide a banner that finishes loading later.
    /// </summary>
    public bool isBannerShow = false;

    // Reward Video
    Action<bool> onVideoRewarded = null;
    #endregion

    #region Thread Lock

    /// <summary>
    /// Guards the two flags below, which ad event handlers set and coCheckCallback reads and
    /// clears.
    /// </summary>
    private object threadLock = new object();
    private bool interstitialShown = false;
    private bool rewardVideoShown = false;

    #endregion

    #region Unity LifeCycle
    void Start()
    {
        // Interstitial and banner are skipped for ads-free players, but the rewarded video below
        // is loaded either way.
        if (DGSingleton<GameData>.Instance.IsAdsFree == false)
        {
            InitInterstitial();
            InitBanner();
        }

        LoadRewardVideo();

        // These handlers are attached once to the shared RewardBasedVideoAd instance. The
        // interstitial and banner handlers, by contrast, are attached to each new ad object.
        RewardBasedVideoAd.Instance.OnAdFailedToLoad += RewardVideo_OnAdFailedToLoad;
        RewardBasedVideoAd.Instance.OnAdRewarded += RewardVideo_OnAdRewarded;
        RewardBasedVideoAd.Instance.OnAdClosed += RewardVideo_OnAdClosed;

        launchTime = DateTime.UtcNow;
        lastAdsTime = DateTime.UtcNow;

        // Starts the half-second polling loop that delivers results of completed ads; it restarts
        // itself after each pass.
        StartCoroutine(coCheckCallback());
    }
    #endregion

    #region Ads - Interstitial
	public void InitInterstitial ()
	{
        // The previous ad object is unsubscribed and destroyed first, so handlers don't pile up on
        // old instances when this runs again after a close or a failed check.
        if (adMobInterstitial != null)
        {
            adMobInterstitial.OnAdLoaded -= AdMobInterstitial_OnAdLoaded;
            adMobInterstitial.OnAdFailedToLoad -= AdMobInterstitial_OnAdFailedToLoad;
            adMobInterstitial.OnAdClosed -= AdMobInterstitial_OnAdClosed;
            adMobInterstitial.Destroy();
        }


        adMobInterstitial = new InterstitialAd(Define.AdMobInterstitialKey);

        adMobInterstitial.OnAdLoaded += AdMobInterstitial_OnAdLoaded;
        adMobInterstitial.OnAdFailedToLoad += AdMobInterstitial_OnAdFailedToLoad;
        adMobInterstitial.OnAdClosed += AdMobInterstitial_OnAdClosed;
        // Offline, the new object is left unloaded. coShowInterstitialAds then sees IsLoaded false
        // and calls this method again, which retries the load.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            AdRequest request = new AdRequest.Builder().AddTestDevice("TEST_DEVICE_ID").Build();
            adMobInterstitial.LoadAd(request);
        }
        
    }
    public void ShowInterstitialAds(Action<bool> callback)
    {
        interstitialCallback = callback;
        // The result arrives later through interstitialCallback, not from this call.
        StartCoroutine(coShowInterstitialAds());
    }

    IEnumerator coShowInterstitialAds()
    {
        if (DGSingleton<GameData>.Instance.IsAdsFree == false)
        {
            if (adMobInterstitial != null && adMobInterstitial.IsLoaded())
            {
                // Every gate must pass. With the default limits (3 plays, 1 second since launch, 1
                // second since the last ad) and adPlayCount 2, the check fails and the callback
                // gets false. At adPlayCount 3, two seconds after launch and with no recent ad,
                // the ad is shown.
                if (DGSingleton<GameData>.Instance.adPlayCount >= DGSingleton<ConfigManager>.Instance.ADS_PLAY_COUNT_LIMIT)
                {
                    DateTime now = DateTime.UtcNow;
                    TimeSpan diff = now.Subtract(launchTime);
                    if (diff.TotalSeconds >= DGSingleton<ConfigManager>.Instance.ADS_LAUNCH_TIME_LIMIT)
                    {
                        if ((DateTime.UtcNow - lastAdsTime).TotalSeconds >= DGSingleton<ConfigManager>.Instance.ADS_TIME_LIMIT)
                        {
                            DGSingleton<Indicator>.Instance.Show(true);
                            // The loading indicator stays up for one second before the ad is
                            // shown.
                            yield return new WaitForSeconds(1f);

                            adMobInterstitial.Show();

                            if (GoogleAnalyticsV4.getInstance() != null)
                                GoogleAnalyticsV4.getInstance().LogEvent("Ads", "ShowInterstitial", "ShowInterstitial", 1);

                            DGSingleton<Indicator>.Instance.Hide();
                            // Returns without invoking the callback. coCheckCallback calls it with
                            // true once AdMobInterstitial_OnAdClosed has set interstitialShown.
                            yield break;
                        }
                    }
                }

                // Reached when an ad is loaded but a limit isn't met; the loaded ad is kept for a
                // later call.
                if (interstitialCallback != null)
                    interstitialCallback(false);
            }
            else
            {
                // With no usable ad, a fresh load is started, and this call reports false instead
                // of waiting for that load.
                InitInterstitial();

                if (interstitialCallback != null)
                    interstitialCallback(false);
            }

            DGSingleton<Indicator>.Instance.Hide();
        }
        else
        {
            if (interstitialCallback != null)
                interstitialCallback(false);
        }
    }

    /// Callback when interstitial loaded.
    public void AdMobInterstitial_OnAdLoaded(object sender, System.EventArgs args)
    {}

    /// Callback when interstitial failed to load.
    public void AdMobInterstitial_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.LogError("OnAdFailedToLoad " + args.Message);
    }

    /// Callback when interstitial closed.
    private void AdMobInterstitial_OnAdClosed(object sender, System.EventArgs e)
    {
        // Only flags the close; the callback, counter reset and reload run in coCheckCallback.
        lock (threadLock)
        {
            interstitialShown = true;
        }
    }

    #endregion

    #region Ads - Banner

    private void InitBanner()
    {
        // Offline or ads-free, no banner is created and adMobBanner is not reassigned. ShowBanner
        // then only records isBannerShow.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.LogError("Admob Network Not reachable");
            return;
        }

        if (DGSingleton<GameData>.Instance.IsAdsFree)
        {
            Debug.LogError("Admob Ads Free");
            return;
        }

        Debug.LogError("Admob Init");

        adMobBanner = new BannerView(Define.AdMobBannerKey, AdSize.Banner, AdPosition.Bottom);

        adMobBanner.OnAdLoaded += AdMobBanner_OnAdLoaded;
        adMobBanner.OnAdOpening += AdMobBanner_OnAdOpening;
        adMobBanner.OnAdFailedToLoad += AdMobBanner_OnAdFailedToLoad;

        AdRequest request = new AdRequest.Builder().AddTestDevice("TEST_DEVICE_ID").Build();

        adMobBanner.LoadAd(request);
    }

    public void ShowBanner()
    {
        Debug.LogError("Admob Show");
        
        // Set before the null check, so a banner created later by ResetBanner appears as soon as
        // it loads.
        isBannerShow = true;
        if (adMobBanner != null)
        {
            adMobBanner.Show();
        }
        else
        {
            Debug.LogError("Admob Banner is Null");
        }
    }

    public void HideBanner()
    {
        Debug.LogError("Admob Hide");
        
        isBannerShow = false;
        if (adMobBanner != null)
        {
            adMobBanner.Hide();
        }
    }

    public void ResetBanner()
    {
        Debug.LogError("Admob Reset");

        // If InitBanner takes its early return (offline or ads-free), no new banner starts
        // loading.
        DestroyBanner();
        InitBanner();
    }

    public void DestroyBanner()
    {
        if (adMobBanner != null)
        {
            adMobBanner.OnAdLoaded -= AdMobBanner_OnAdLoaded;
            adMobBanner.OnAdOpening -= AdMobBanner_OnAdOpening;
            adMobBanner.OnAdFailedToLoad -= AdMobBanner_OnAdFailedToLoad;
            adMobBanner.Destroy();
        }
    }

    public int GetBannerHeight()
    {
        if (DGSingleton<GameData>.Instance.IsAdsFree)
            return 0;

        // Android-only. Reads the Java AdSize.BANNER through JNI and converts its height to pixels
        // for the current activity. The value doesn't depend on whether a banner is loaded or
        // visible; only ads-free players get 0.
        using (AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject ajSize = new AndroidJavaClass("com.google.android.gms.ads.AdSize").GetStatic<AndroidJavaObject>("BANNER");

            int heightInPixels = ajSize.Call<int>("getHeightInPixels", currentActivity);
            Debug.LogError("AdSize : " + heightInPixels);

            return heightInPixels;
        }
    }

    private void AdMobBanner_OnAdOpening(object sender, System.EventArgs e)
    {
        Debug.LogError("Admob Ads Opening");
    }

    /// Callback when banner loaded.
    private void AdMobBanner_OnAdLoaded(object sender, System.EventArgs args)
    {
        Debug.LogError("Admob Ads Loaded");
        BannerView banner = (BannerView) sender;

        // Applies the visibility last requested by ShowBanner or HideBanner, since loading can
        // finish after those calls.
        if (isBannerShow == false)
        {
            banner.Hide();
            Debug.LogError("Admob Ads Loaded => Hide");
        }
        else
        {
            banner.Show();
        }
    }

    /// Callback when banner failed to load.
    private void AdMobBanner_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        BannerView banner = (BannerView) sender;
        // The failed banner is destroyed and forgotten, so ShowBanner reports the missing banner
        // and ResetBanner can make a new one.
        if (banner != null) banner.Destroy();
        if (banner == adMobBanner) adMobBanner = null;

        Debug.LogError("Admob Banner Load Failed :: " + args.Message);
    }
    #endregion
        
    #region Ads - Rewarded Video

    public void ShowRewardVideo(Action<bool> callback)
    {
        // Stored for coCheckCallback, which invokes it with true once OnAdRewarded fires. If no ad
        // is loaded, it gets false right away.
        onVideoRewarded = callback;

        RewardBasedVideoAd ad = RewardBasedVideoAd.Instance;
        if (ad.IsLoaded())
        {
            ad.Show();
        }
        else
        {
            Debug.LogError("AdmobVideoAds Can't show. Not loaded.");

            if (onVideoRewarded != null)
                onVideoRewarded(false);

            // Starts a load so a later call can succeed; this call has already answered false.
            LoadRewardVideo();
        }
    }

    public void LoadRewardVideo()
    {
		if (Application.internetReachability == NetworkReachability.NotReachable)
			return;

        RewardBasedVideoAd ad = RewardBasedVideoAd.Instance;
        // Skips the request when an ad is already loaded. Calls from Start, ShowRewardVideo and
        // OnAdClosed then don't overlap.
        if (ad.IsLoaded() == false)
        {
            AdRequest request = new AdRequest.Builder().Build();

            ad.LoadAd(request, Define.AdMobRewardKey);
        }
    }

    public bool IsRewardVideoLoaded()
    {
        return RewardBasedVideoAd.Instance.IsLoaded();
    }

    private void RewardVideo_OnAdFailedToLoad(System.Object sender, AdFailedToLoadEventArgs e)
    {
        Debug.LogError("AdmobVideoAds Failed to load :: " + e.Message);
    }


    private void RewardVideo_OnAdRewarded(System.Object sender, Reward reward)
    {
        lock (threadLock)
        {
            rewardVideoShown = true;            
        }
    }

    private void RewardVideo_OnAdClosed(System.Object sender, System.EventArgs e)
    {
        // Preloads the next video as soon as the current one closes.
        LoadRewardVideo();
    }
    #endregion


    #region AdMob - Complete Callback
    IEnumerator coCheckCallback()
    {        
        lock (threadLock)
        {
            // Interstitial results take precedence. If both flags are set in the same pass, the
            // reward is delivered on the next pass, half a second later.
            if (interstitialShown)
            {
                interstitialShown = false;
                // A closed interstitial resets the play count and the spacing timer. The next one
                // again needs ADS_PLAY_COUNT_LIMIT plays and ADS_TIME_LIMIT seconds.
                DGSingleton<GameData>.Instance.adPlayCount = 0;
                lastAdsTime = DateTime.UtcNow;

                if (interstitialCallback != null)
                    interstitialCallback(true);
                
                if (GoogleAnalyticsV4.getInstance() != null)
                    GoogleAnalyticsV4.getInstance().LogEvent("Ads", "CloseInterstitial", "ShowInterstitial", 1);
                
                // Replaces the shown interstitial with a freshly loading one for the next
                // ShowInterstitialAds.
                InitInterstitial();
            }
            else if (rewardVideoShown)
            {
                rewardVideoShown = false;

                if (onVideoRewarded != null)
                    onVideoRewarded(true);

                if (GoogleAnalyticsV4.getInstance() != null)
                    GoogleAnalyticsV4.getInstance().LogEvent("Ads", "RewardedAds", "RewardedAds", 1);
            }       
        }

        yield return new WaitForSeconds(0.5f);
        // Each pass starts a new coroutine rather than looping, which keeps the check running
        // every 0.5 seconds.
        StartCoroutine(coCheckCallback());
    } 
    #endregion
}
