// Stand-in for the AdMob network (GoogleMobileAds.Api): no ad is fetched. An interstitial is loaded
// once LoadAd is called; Show prints a line and closes it, raising AdClosed. A test may set NoFill to
// leave the network without an ad.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class InterstitialAd
    {
        private bool _loaded;

        /// <summary>Test switch: LoadAd finds no ad.</summary>
        public static bool NoFill { get; set; }

        public InterstitialAd(string adUnitId) { }

        public event EventHandler<EventArgs> AdClosed;

        public void LoadAd(AdRequest request) { _loaded = !NoFill; }

        public bool IsLoaded() { return _loaded; }

        public void Show()
        {
            if (!_loaded) return;
            _loaded = false;
            Console.WriteLine("[ad] AdMob interstitial shown");
            AdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
