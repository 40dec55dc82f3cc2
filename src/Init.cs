/*
 * Runs one-time startup. Crash reporting starts once per run. The first Init alone then keeps its
 * object across scene loads, sets full screen at 80% of the current resolution (1920x1080 becomes
 * 1536x864), targets 60 fps and starts ads and social services.
 */
using UnityEngine;
using Heyzap;
using UnityEngine.CrashLog;

public class Init : MonoBehaviour
{
    private static GameObject InitSettings;
    private static bool CrashReportingInit;

	// Use this for initialization
    void Awake()
    {
        if (!CrashReportingInit)
        {
            CrashReporting.Init("YOUR_CRASH_REPORTING_APP_ID", string.Empty, string.Empty);
            CrashReportingInit = true;
        }

        if (InitSettings != null)
        {
            return;
        }

        InitSettings = gameObject;
        DontDestroyOnLoad(gameObject);

        // SCREEN SETTINGS
        Screen.SetResolution((int)(Screen.width * 0.8f), (int)(Screen.height * 0.8f), true);
        Application.targetFrameRate = 60;

        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
        SocialManager.Instance.Initalise();
    }
}
