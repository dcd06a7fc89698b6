// Stand-in for the Unity Ads network (UnityEngine.Advertisements): no ad is fetched. An ad is ready
// once the network is initialized; Show prints a line. A test may set NoFill to leave the network
// without an ad.
using System;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        private static bool _initialized;

        /// <summary>Test switch: the network has no ad to give.</summary>
        public static bool NoFill { get; set; }

        public static void Initialize(string appId, bool testMode) { _initialized = true; }

        public static bool IsReady() { return _initialized && !NoFill; }

        public static void Show() { Console.WriteLine("[ad] Unity Ads interstitial shown"); }
    }
}
