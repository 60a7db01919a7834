/*
 * Manages a single AdMob interstitial ad and decides when it may be shown. Start loads the ad
 * unless the player owns ad-free, and stamps both timers. ShowInterstitialAds stores the caller's
 * callback and runs a coroutine that checks ad-free status, load state, player level, play count
 * and two time gates before showing the ad. The callback gets false at once whenever the ad is not
 * shown. True comes only from the close handler, which resets the play count and ad timer and then
 * builds and loads a fresh ad through InitInterstitial.
 */
using System;
using System.Collections;
using UnityEngine;
using GoogleMobileAds.Api;
using DarkTonic.MasterAudio;
using UnityEngine.Events;
using Fabric.Answers;

/// <summary>
/// 광고 처리
/// </summary>
public class AdsManager : DGSingleton<AdsManager>
{
    #region Field
    /// <summary>
    /// Callback from the latest ShowInterstitialAds call; a second call before the ad closes
    /// overwrites it, so only the newest caller hears the close.
    /// </summary>
    Action<bool> interstitialCallback;
    /// <summary>
    /// UTC moment of Start; the coroutine refuses ads until ADS_LAUNCH_TIME_LIMIT seconds have
    /// passed since then.
    /// </summary>
    DateTime launchTime;
    /// <summary>
    /// UTC moment of the last ad close; Start also sets it, so the first ad waits ADS_TIME_LIMIT
    /// seconds from launch as well.
    /// </summary>
    DateTime lastAdsTime;
    #endregion

    #region Property
    InterstitialAd adMobInterstitial = null;
    #endregion

    #region MonoBehaivour Methods
    void Start()
    {
        if (!DGSingleton<GameData>.Instance.IsAdsFree)
        {
            InitInterstitial();
        }

        launchTime = DateTime.UtcNow;
        lastAdsTime = DateTime.UtcNow;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// 전면 광고 (Admob) 초기화 및 로드
    /// </summary>
    public void InitInterstitial()
    {
        // Handlers are removed before Destroy so the old instance can no longer call into this
        // manager; then a new ad replaces it.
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

        // Ad 로드
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // Without a network the request is skipped and IsLoaded stays false, so the next show
            // attempt lands in the branch that calls InitInterstitial again.
            AdRequest request = new AdRequest.Builder()
                .Build();

            adMobInterstitial.LoadAd(request);
        }
    }

    /// <summary>
    /// 전면광고 보여주기
    /// </summary>
    /// <param name="callback">광고 표시 결과 콜백</param>
    public void ShowInterstitialAds(Action<bool> callback)
    {
        interstitialCallback = callback;

        StartCoroutine(coShowInterstitialAds());
    }

    IEnumerator coShowInterstitialAds()
    {
        if (!DGSingleton<GameData>.Instance.IsAdsFree)
        {
            if (adMobInterstitial != null && adMobInterstitial.IsLoaded())
            {
                // Example: with TUTORIAL_ADS_FREE_LEVEL 5 and ADS_PLAY_COUNT_LIMIT 3, a level 6
                // player with adPlayCount 3 passes, while any level 5 player never does.
                if (DGSingleton<GameData>.Instance.user.Level > DGSingleton<FirebaseManager>.Instance.TUTORIAL_ADS_FREE_LEVEL
                    && DGSingleton<GameData>.Instance.adPlayCount >= DGSingleton<FirebaseManager>.Instance.ADS_PLAY_COUNT_LIMIT)
                {
                    DateTime now = DateTime.UtcNow;
                    TimeSpan diffLunchSpan = now.Subtract(launchTime);
                    
                    if (diffLunchSpan.TotalSeconds >= DGSingleton<FirebaseManager>.Instance.ADS_LAUNCH_TIME_LIMIT)
                    {
                        if (DateTime.UtcNow.Subtract(lastAdsTime).TotalSeconds >= DGSingleton<FirebaseManager>.Instance.ADS_TIME_LIMIT)
                        {
                            // The Indicator stays up for the 2 second wait before Show and is
                            // hidden at the end of the non-ad-free path.
                            DGSingleton<Indicator>.Instance.Show();
                            
                            yield return new WaitForSeconds(2.0f);
                            
                            adMobInterstitial.Show();

                            if (GoogleAnalyticsV4.getInstance() != null)
                            {
                                GoogleAnalyticsV4.getInstance().LogEvent("Ads", "ShowInterstitial", DGSingleton<GameData>.Instance.stage.ToString(), 1);
                            }
                        }
                        else
                        {
                            if (interstitialCallback != null)
                            {
                                interstitialCallback(false);
                            }
                        }
                    }
                    else
                    {
                        if (interstitialCallback != null)
                        {
                            interstitialCallback(false);
                        }
                    }
                }
                else
                {
                    if (interstitialCallback != null)
                    {
                        interstitialCallback(false);
                    }
                }
            }
            else
            {
                // A missing or unloaded ad is rebuilt so a later call can succeed; this call still
                // reports false.
                InitInterstitial();

                if (interstitialCallback != null)
                {
                    interstitialCallback(false);
                }
            }

            DGSingleton<Indicator>.Instance.Hide();
        }
        else
        {
            if (interstitialCallback != null)
            {
                interstitialCallback(false);
            }
        }


    }
    #endregion

    #region Event Handler
    public void AdMobInterstitial_OnAdLoaded(object sender, EventArgs args)
    {
    }

    public void AdMobInterstitial_OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.LogError("OnAdFailedToLoad " + args.Message);
    }

    void AdMobInterstitial_OnAdClosed(object sender, EventArgs e)
    {
        // Zeroing the count means the play-count gate must fill up again before the next ad.
        DGSingleton<GameData>.Instance.adPlayCount = 0;
        lastAdsTime = DateTime.UtcNow;

        if (interstitialCallback != null)
        {
            interstitialCallback(true);
        }

        if (GoogleAnalyticsV4.getInstance() != null)
        {
            GoogleAnalyticsV4.getInstance().LogEvent("Ads", "CloseInterstitial", DGSingleton<GameData>.Instance.stage.ToString(), 1);
        }

        // Re-creating the ad here preloads the next one right after the current one closes.
        InitInterstitial();
    }
    #endregion
}
