/*
 * Shows rewarded and interstitial ads through the ad library and reacts to their display events.
 * Both listeners mute music and freeze time while an ad shows, and undo both when it hides or
 * fails. A completed rewarded ad adds 25 currency and shows the Thanks object for two seconds.
 * Interstitials are rationed by a counter of calls to ShowInterstitial.
 */
using UnityEngine;
using Heyzap;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class MarsAdManager : MonoBehaviour
{
    public static MarsAdManager Instance;
    public GameObject Thanks;

    const int mAdRewardAmt = 25;
    const int mTransitionsBetweenAds = 2;
    private int mNextInterstitial;

    void Awake()
    {
        Instance = this;
        // Fetches the first rewarded ad early and registers both listeners before any ad can show.
        HZIncentivizedAd.Fetch();
        HZIncentivizedAd.SetDisplayListener(listener);
        HZInterstitialAd.SetDisplayListener(interstitialListener);

        Thanks.SetActive(false);
    }

    private IEnumerator DelayedThanks()
    {
        Thanks.SetActive(true);
        yield return new WaitForSeconds(2.0f);
        Thanks.SetActive(false);
    }

    public void HandleThanks()
    {
        StatsManager.Instance.ModifyTotalsArray(StatsManager.StatType.Currency, mAdRewardAmt);

        StartCoroutine(DelayedThanks());
    }

    /// <summary>
    /// A field initializer cannot refer to this instance, so the listener reaches the manager
    /// through the static Instance.
    /// </summary>
    HZIncentivizedAd.AdDisplayListener listener = delegate (string adState, string adTag)
    {
        if (adState.Equals("show"))
        {
            MusicManager.Instance.MuteMusic(true);
            Time.timeScale = 0;
        }
        if (adState.Equals("hide") || adState.Equals("failed"))
        {
            MusicManager.Instance.MuteMusic(false);
            Time.timeScale = 1;
        }
        if (adState.Equals("incentivized_result_complete"))
        {
            MarsAdManager.Instance.HandleThanks();
            ShopManager.Instance.RefreshShopIndicators();
            SFXManager.Instance.Play(FXType.Cash, 1.0f, Camera.main.gameObject);
        }
    };

    HZInterstitialAd.AdDisplayListener interstitialListener = delegate (string adState, string adTag)
    {
        if (adState.Equals("show"))
        {
            MusicManager.Instance.MuteMusic(true);
            Time.timeScale = 0;
        }
        if (adState.Equals("hide") || adState.Equals("failed"))
        {
            MusicManager.Instance.MuteMusic(false);
            Time.timeScale = 1;
        }
    };

    /// <summary>
    /// mNextInterstitial starts at 0, so the first call shows an ad if one is ready. After a show
    /// it is 2, so the next two calls only count down and the third can show again. When no ad is
    /// ready the counter keeps falling, and the first call that finds one available shows it.
    /// </summary>
    public void ShowInterstitial()
    {
        // this will trigger when the timer hits 0 AND an ad is available
        if (mNextInterstitial <= 0 && HZInterstitialAd.IsAvailable())
        {
            Time.timeScale = 0;
            HZInterstitialAd.Show();
            mNextInterstitial = mTransitionsBetweenAds; // reset ads timer
        }
        else
        {
            --mNextInterstitial; // waits till interstitial is availible
        }
    }

    public void ShowIncentivizedAd()
    {
        if (HZIncentivizedAd.IsAvailable())
        {
            string eventName = "ShowIncentivized";
            Dictionary<string, object> eventParams = new Dictionary<string, object>();
            eventParams["device"] = SystemInfo.deviceUniqueIdentifier;
            Analytics.CustomEvent(eventName, eventParams);
            Time.timeScale = 0;
            HZIncentivizedAd.Show();
            // Starts loading the next rewarded ad straight after showing this one.
            HZIncentivizedAd.Fetch();
        }
    }

    public int AdValue()
    {
        return mAdRewardAmt;
    }
}
