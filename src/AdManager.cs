using UnityEngine;
using System.Collections;
using Heyzap;

/// <summary>
/// Singleton MonoBehaviour that pauses the game while Heyzap ads are up and pays the reward for
/// finished rewarded videos.
/// </summary>
public class AdManager : MonoBehaviour {
	
	private const int mAdRewardAmt = 25;
	private const int mTransitionsBetweenAds = 2;
	
	public static AdManager Instance;
	
	public GameObject Thanks;

	private HZIncentivizedAd.AdDisplayListener listener = delegate(string adState, string adTag) 
		{
			if ( adState.Equals("show") ) {
				// Pause your game
				Time.timeScale = 0;
			}
			if( adState.Equals("hide") ) {
				// Unpause your game
				Time.timeScale = 1;
			}
			// Only a completed rewarded video pays out; the reward goes through HandleThanks, so
			// Instance must be set by Awake first.
			if( adState.Equals("incentivized_result_complete") ) {
				Instance.HandleThanks();
				ShopManager.Instance.RefreshShopIndicators();
				SFXManager.Instance.Play( FXType.Cash, 1f, Camera.main.gameObject);
			}
			if( adState.Equals("incentivized_result_incomplete") ) {
				// The user did not watch the ad all the way through and should not be rewarded
			}
		};
	private int mNextInterstitial;

	void Awake() {
		Instance = this;
		HZIncentivizedAd.Fetch();
		HZIncentivizedAd.SetDisplayListener( listener );

		// now for interstitial
		HZInterstitialAd.SetDisplayListener( interstitialListener );

		Thanks.SetActive( false);
	}
	
	IEnumerator DelayedThanks()
	{
		Thanks.SetActive( true);
		// Scaled time; if this runs while timeScale is still 0 the popup stays until the game
		// unpauses.
		yield return new WaitForSeconds(2.0f);
		Thanks.SetActive( false);
	}
	
	public void HandleThanks()
	{
		StatsManager.Instance.ModifyTotalsArray( StatsManager.StatType.Currency, mAdRewardAmt);
		StartCoroutine( DelayedThanks());
	}
	
	// This listener lets you know when certain events happen.
	private HZInterstitialAd.AdDisplayListener interstitialListener = delegate(string adState, string adTag) {
		if ( adState.Equals("show") ) {
			// Pause your game
			Time.timeScale = 0;
		}
		if( adState.Equals("hide") ) {
			// Unpause your game
			Time.timeScale = 1;
		}
	};
	
	public void ShowInterstitial()
	{
		// Counts down once per call; with mTransitionsBetweenAds = 2, an ad shows, two calls skip,
		// then the next call may show again. If no ad is loaded the counter keeps dropping below
		// zero, so one shows as soon as one is available.
		if( mNextInterstitial <= 0 && HZInterstitialAd.IsAvailable() )
		{
			HZInterstitialAd.Show(); 
			mNextInterstitial = mTransitionsBetweenAds;
		}
		else
		{
			mNextInterstitial--;
		}
	}
	
	public void ShowIncentivizedAd()
	{
		// Make sure an incentivized ad is loaded before attempting to show.
		if ( HZIncentivizedAd.IsAvailable() ) 
		{
			HZIncentivizedAd.Show();
			// Requests the next rewarded ad right after showing, so IsAvailable can be true next
			// time.
			HZIncentivizedAd.Fetch();
		}
	}
	
	public int AdValue()
	{
		return mAdRewardAmt;
	}
}
