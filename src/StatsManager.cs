/*
 * Tracks per-run values in mLastValues, and saved running totals and best values in StatsData.
 * UpdateTotals adds the run into the totals, raises any bests and may report the Distance1000
 * achievement. It then zeroes the run values and saves through SaveLoadManager. OnEnable reloads
 * the saved data and clears the run values.
 */
using UnityEngine;

public class StatsManager : MonoBehaviour
{
    public static StatsManager Instance;

    [System.Serializable]
    class StatsData
    {
        /// <summary>
        /// Sized by StatType.Max, which is 5; None is -1 and has no slot.
        /// </summary>
        public float[] mRunningTotals = new float[(int)StatType.Max];
        public float[] mHighestScores = new float[(int)StatType.Max];
    }

    StatsData mData;

    //0==bounces, 1==currency, 2==distance, 3==airtimde, 4==timeplayed
    public enum StatType
    {
        None = -1,
        Bounces, 

        Currency,
        
        Distance, 
        AirTime, 
        TimePlayed, 

        Max
    }

    public float Bounces
    {
        get { return mLastValues[(int)StatType.Bounces]; }
        set { mLastValues[(int)StatType.Bounces] = value; }
    }

    public float AirTime
    {
        get { return mLastValues[(int)StatType.AirTime]; }
        set { mLastValues[(int)StatType.AirTime] = value; }
    }
    
    public float Currency
    {
        get { return mLastValues[(int)StatType.Currency]; }
        set { mLastValues[(int)StatType.Currency] = value; }
    }

    public float Distance
    {
        get { return mLastValues[(int)StatType.Distance]; }
        // Distance only rises within a run: setting 50 after 80 leaves 80 until the run values are
        // zeroed.
        set {
            if (value > mLastValues[(int)StatType.Distance]) mLastValues[(int)StatType.Distance] = value;
        }
    }

    public float TimePlayed
    {
        get { return mLastValues[(int)StatType.TimePlayed]; }
        set { mLastValues[(int)StatType.TimePlayed] = value; }
    }

    PlayController mPlay;
    float[] mLastValues;

    void Awake()
    {
        if (Instance != null)
        {
            // A duplicate destroys only this component, not its game object.
            Destroy(this);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            mData = new StatsData();
        }
    }

    void Start()
    {
        mPlay = SocialManager.Instance.Play();
    }

    void OnEnable()
    {
        // LoadStats returns null when no stats were saved, which falls back to fresh data below.
        if (SaveLoadManager.Instance)
            mData = (StatsData)SaveLoadManager.Instance.LoadStats();
        else
            Debug.LogError("No Save Manager present");

        if (mData == null)
        {
            mData = new StatsData();
        }

        // The run array is created once and zeroed on each later enable.
        if (mLastValues == null)
        {
            mLastValues = new float[(int)StatType.Max];
        }
        else
        {
            ResetData(ref mLastValues);
        }
    }

    void ResetData(ref float[] o)
    {
        for (int i = 0; i < o.Length; i++)
            o[i] = 0;
    }

    public void UpdateTotals()
    {
        for(int i=0; i<(int)StatType.Max; i++)
        {
            // Guards against saved arrays shorter than StatType.Max, logging the index and lengths
            // instead of adding.
            if (i < mData.mRunningTotals.Length && i < mLastValues.Length)
            {
                mData.mRunningTotals[i] += mLastValues[i];
                if (mLastValues[i] > mData.mHighestScores[i])
                    mData.mHighestScores[i] = mLastValues[i];
            }
            else DebugConsole.L(this, "ERROR in stats - idx: " + i + " RTotals: " + mData.mRunningTotals.Length + " LValues: " + mLastValues.Length);
        }

        // Progress is sent only for a run over 1000 while connected and not already complete.
        if (mLastValues[(int)StatType.Distance] > 1000 && mPlay != null && mPlay.IsConnected() && !mPlay.AchievementComplete(PlayController.Achievements.Distance1000))
            mPlay.AchievementUpdateProgress(PlayController.Achievements.Distance1000, 100f);
        // Run values are cleared before saving; only mData is written.
        ResetData(ref mLastValues);
        SaveLoadManager.Instance.SaveStats(mData);
    }

    public float FromTotalsArray(StatType id)
    {
        return mData.mRunningTotals[(int)id];
    }

    public void ModifyTotalsArray(StatType id, int val)
    {
        // A negative val lowers the total; no bound is checked.
        mData.mRunningTotals[(int)id] += val;
        SaveLoadManager.Instance.SaveStats(mData);
    }

    public float FromHighestArray(StatType id)
    {
        return mData.mHighestScores[(int)id];
    }
}
