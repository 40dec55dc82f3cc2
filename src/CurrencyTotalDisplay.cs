/*
 * Shows the currency total with an eased count. Each frame the displayed value moves 10% of the
 * way toward StatsManager's total, so 0 toward 100 gives 10, 19 and 27.1. The value is then
 * rounded and padded to four digits, so 27.1 shows as 0027.
 */
using UnityEngine;
using TMPro;

public class CurrencyTotalDisplay : MonoBehaviour 
{
    public TextMeshProUGUI CurrencyText;

    private StatsManager mSm;
    private float mCurCurrency;
    private float mStatsCurrency;

    void Start()
    {
        mSm = StatsManager.Instance;
        mCurCurrency = mSm.FromTotalsArray(StatsManager.StatType.Currency);
        UpdateCurrencyText();
    }

    void Update() 
    {
        mStatsCurrency = mSm.FromTotalsArray(StatsManager.StatType.Currency);

        if (mCurCurrency != mStatsCurrency)
        {
            mCurCurrency = Mathf.Lerp(mCurCurrency, mStatsCurrency, 0.1f);
            UpdateCurrencyText();
        }
	}

    void UpdateCurrencyText()
    {
        CurrencyText.text = Mathf.Round(mCurCurrency).ToString("0000");
    }
}
