// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): an interstitial that loads on request
// (on the next frame) and, when shown, closes at once.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded, destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        /// <summary>
        /// This stub never raises OnAdFailedToLoad, since every load succeeds; the real SDK raises
        /// it when no ad can be served.
        /// </summary>
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            Host.Print("[ads] load interstitial " + adUnitId);
            Host.After(0, () =>
            {
                if (destroyed) return;
                loaded = true;
                if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            Host.Print("[ads] show interstitial " + adUnitId + (loaded ? ": closed" : ": not loaded"));
            if (!loaded) return;
            loaded = false;
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            Host.Print("[ads] destroy interstitial " + adUnitId);
            destroyed = true;
            loaded = false;
        }
    }
}
