// Stand-in for the Heyzap ad network: no ads are fetched or shown; a rewarded ad is ready after
// Fetch and an interstitial once the network is started, and Show logs the ad and tells the
// display listener what a watched ad would.
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;
        internal static bool sStarted;

        public static void Start(string publisherId, int options)
        {
            sStarted = true;
            Debug.Log("Ads started for publisher " + publisherId);
        }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static AdDisplayListener sListener;
        static bool sFetched;

        public static void Fetch() { sFetched = true; }
        public static bool IsAvailable() { return sFetched; }
        public static void SetDisplayListener(AdDisplayListener listener) { sListener = listener; }

        /// <summary>Plays a whole rewarded ad: show, completed, hide.</summary>
        public static void Show()
        {
            if (!sFetched) return;
            sFetched = false;
            Debug.Log("Showing a rewarded ad");
            if (sListener == null) return;
            sListener("show", "default");
            sListener("incentivized_result_complete", "default");
            sListener("hide", "default");
        }
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static AdDisplayListener sListener;

        public static bool IsAvailable() { return HeyzapAds.sStarted; }
        public static void SetDisplayListener(AdDisplayListener listener) { sListener = listener; }

        public static void Show()
        {
            if (!HeyzapAds.sStarted) return;
            Debug.Log("Showing an interstitial ad");
            if (sListener == null) return;
            sListener("show", "default");
            sListener("hide", "default");
        }
    }
}
