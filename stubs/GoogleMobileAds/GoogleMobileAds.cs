// Stand-in for the Google Mobile Ads (AdMob) plug-in: banners and interstitials that print what they are asked, no ad network here.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds
{
    static class ShownAds
    {
        internal static void Print(string message) { UnityEngine.Debug.Log("GoogleMobileAds: " + message); }
    }
}

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);

        public int Width { get; private set; }
        public int Height { get; private set; }

        public AdSize(int width, int height) { Width = width; Height = height; }

        public override string ToString() { return Width + "x" + Height; }
    }

    public class AdRequest
    {
        public const string TestDeviceSimulator = "SIMULATOR";

        public List<string> TestDevices { get; private set; }

        private AdRequest(List<string> testDevices) { TestDevices = testDevices; }

        public override string ToString() { return "test devices: " + (TestDevices.Count == 0 ? "none" : string.Join(", ", TestDevices)); }

        public class Builder
        {
            private readonly List<string> testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build() { return new AdRequest(new List<string>(testDevices)); }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class BannerView
    {
        private readonly string adUnitId;
        private readonly AdSize size;
        private readonly AdPosition position;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            this.adUnitId = adUnitId;
            this.size = size;
            this.position = position;
        }

        public void LoadAd(AdRequest request)
        {
            ShownAds.Print(string.Format("banner \"{0}\" {1} at {2} loaded and shown ({3})", adUnitId, size, position, request));
        }

        public void Show()
        {
            ShownAds.Print(string.Format("banner \"{0}\" shown", adUnitId));
        }

        public void Hide()
        {
            ShownAds.Print(string.Format("banner \"{0}\" hidden", adUnitId));
        }
    }

    public class InterstitialAd
    {
        private readonly string adUnitId;
        private bool loaded;

        public event EventHandler<EventArgs> AdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        // Answers at once: no network, no ad.
        public void LoadAd(AdRequest request)
        {
            if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
            {
                ShownAds.Print(string.Format("interstitial \"{0}\" failed to load: No network", adUnitId));
                EventHandler<AdFailedToLoadEventArgs> failed = AdFailedToLoad;
                if (failed != null) failed(this, new AdFailedToLoadEventArgs { Message = "No network" });
                return;
            }
            loaded = true;
            ShownAds.Print(string.Format("interstitial \"{0}\" loaded ({1})", adUnitId, request));
            EventHandler<EventArgs> handler = AdLoaded;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded)
            {
                ShownAds.Print(string.Format("interstitial \"{0}\" not loaded, nothing shown", adUnitId));
                return;
            }
            loaded = false;
            ShownAds.Print(string.Format("interstitial \"{0}\" shown", adUnitId));
        }
    }
}
