// Stand-in for the Google Mobile Ads (AdMob) plug-in, GoogleMobileAds.Api. Ads load at once while
// EngineHost.Online; offline a load fails with "No internet" a second later (unscaled), as a network
// error would. A shown interstitial prints one line, opens, and closes after the player has looked
// at it for three seconds (unscaled).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>
        /// The app id is ignored and nothing happens, while the real plug-in starts the Mobile Ads
        /// SDK here.
        /// </summary>
        public static void Initialize(string appId) { }
    }

    public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        public static readonly AdSize SmartBanner = new AdSize(-1, 50);

        public AdSize(int width, int height) { Width = width; Height = height; }

        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class AdRequest
    {
        /// <summary>Test hook: the request of the latest LoadAd call.</summary>
        public static AdRequest Last { get; internal set; }

        public List<string> Keywords { get; private set; }
        public List<string> TestDevices { get; private set; }
        public bool? TagForChildDirectedTreatment { get; private set; }
        public Dictionary<string, string> Extras { get; private set; }

        public class Builder
        {
            private readonly List<string> keywords = new List<string>();
            private readonly List<string> testDevices = new List<string>();
            private bool? childDirected;

            public Dictionary<string, string> Extras { get; private set; } = new Dictionary<string, string>();

            public Builder AddKeyword(string keyword) { keywords.Add(keyword); return this; }
            public Builder AddTestDevice(string deviceId) { testDevices.Add(deviceId); return this; }
            public Builder TagForChildDirectedTreatment(bool tag) { childDirected = tag; return this; }

            public AdRequest Build()
            {
                return new AdRequest
                {
                    Keywords = new List<string>(keywords),
                    TestDevices = new List<string>(testDevices),
                    TagForChildDirectedTreatment = childDirected,
                    Extras = new Dictionary<string, string>(Extras),
                };
            }
        }
    }

    /// <summary>What banners and interstitials share: loading and the events.</summary>
    public abstract class AdView
    {
        protected readonly string adUnitId;
        protected bool loaded, destroyed;

        protected AdView(string adUnitId) { this.adUnitId = adUnitId; }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
#pragma warning disable 0067 // nobody leaves the app through a stand-in ad
        public event EventHandler<EventArgs> OnAdLeavingApplication;
#pragma warning restore 0067

        public void LoadAd(AdRequest request)
        {
            AdRequest.Last = request;
            if (destroyed)
                return;
            // OnAdLoaded fires before LoadAd returns, while the real plug-in raises it later, once
            // the network has answered.
            if (EngineHost.Online)
            {
                loaded = true;
                Raise(OnAdLoaded);
            }
            else
            {
                loaded = false;
                DeferredCalls.Add(() =>
                {
                    if (!destroyed && OnAdFailedToLoad != null)
                        OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No internet" });
                }, 1f);
            }
        }

        public void Destroy() { destroyed = true; loaded = false; }

        protected void Opening() { Raise(OnAdOpening); }
        protected void Closed() { Raise(OnAdClosed); }

        private void Raise(EventHandler<EventArgs> handler)
        {
            if (!destroyed && handler != null)
                handler(this, EventArgs.Empty);
        }
    }

    public class BannerView : AdView
    {
        private readonly AdSize size;
        private bool shown = true;

        /// <summary>
        /// The position is ignored and nothing is drawn, while the real BannerView places the
        /// banner at that spot on screen.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) : base(adUnitId) { size = adSize; }

        /// <summary>
        /// Nothing is drawn; a line is printed only when a loaded banner goes from hidden to shown,
        /// and a new banner counts as already shown.
        /// </summary>
        public void Show()
        {
            if (!shown && loaded && !destroyed)
                Console.Out.WriteLine("[GoogleMobileAds] banner shown: " + adUnitId);
            shown = true;
        }

        public void Hide() { shown = false; }

        /// <summary>The banner's height once loaded (density 1), else 0.</summary>
        public float GetHeightInPixels() { return loaded ? size.Height : 0f; }
    }

    public class InterstitialAd : AdView
    {
        public InterstitialAd(string adUnitId) : base(adUnitId) { }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded || destroyed)
                return;
            loaded = false;
            Console.Out.WriteLine("[GoogleMobileAds] interstitial shown: " + adUnitId);
            Opening();
            DeferredCalls.Add(Closed, 3f);
        }
    }
}
