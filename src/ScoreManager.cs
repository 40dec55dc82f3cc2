/*
 * Shows the current run's distance and currency as four-digit text, each counting toward
 * StatsManager's values. UpdateTotals ends a run: it reports scores to the Play controller when
 * there is one, folds the run into StatsManager's totals and zeroes the display.
 */
using UnityEngine;
using TMPro;

public class ScoreManager : MonoBehaviour {

    public static ScoreManager Instance;

    public TextMeshProUGUI DistanceText;
    public TextMeshProUGUI CurrencyText;

    private StatsManager mSm;
    private float mCurDistance;
    private float mCurCurrency;

    private void Awake()
    {
        Instance = this;
    }

    void Start ()
    {
        mSm = StatsManager.Instance;
    }
	
	void Update ()
    {
        if (mCurDistance != mSm.Distance)
        {
            // Lerping by 0.1 per frame from 0 toward a target of 100 shows 10, then 19, then 27.1.
            mCurDistance = Mathf.Lerp(mCurDistance, mSm.Distance, 0.1f);
            DistanceText.text = mCurDistance.ToString("0000");
        }
        if (mCurCurrency != mSm.Currency)
        {
            mCurCurrency = Mathf.Lerp(mCurCurrency, mSm.Currency, 0.1f);
            CurrencyText.text = Mathf.Round(mCurCurrency).ToString("0000");
        }
    }

    public void UpdateTotals()
    {
        if (SocialManager.Instance != null && SocialManager.Instance.Play() != null)
        {
            SocialManager.Instance.Play().RegisterScores((int)mSm.Distance, (int)mSm.Currency);
        }

        StatsManager.Instance.UpdateTotals();

        mCurDistance = 0;
        mCurCurrency = 0;

        DistanceText.text = "0000";
        CurrencyText.text = "0000";
    }
}
