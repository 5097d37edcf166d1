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
        // The screen's full width, its height chosen by the device.
        public static readonly AdSize SmartBanner = new AdSize("smart banner");

        private readonly string name;

        private AdSize(string name) { this.name = name; }

        public override string ToString() { return name; }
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
            // Only prints; the real plug-in requests an ad over the network, which can fail, and
            // shows the banner once it has loaded.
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
        private bool shown;

        public event EventHandler<EventArgs> AdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        // Answers at once: no network, no ad.
        // A shown interstitial is used up: it loads no other ad.
        public void LoadAd(AdRequest request)
        {
            string error = shown ? "Already shown" : UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable ? "No network" : null;
            if (error != null)
            {
                ShownAds.Print(string.Format("interstitial \"{0}\" failed to load: {1}", adUnitId, error));
                EventHandler<AdFailedToLoadEventArgs> failed = AdFailedToLoad;
                if (failed != null) failed(this, new AdFailedToLoadEventArgs { Message = error });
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
            shown = true;
            ShownAds.Print(string.Format("interstitial \"{0}\" shown", adUnitId));
        }
    }
}
