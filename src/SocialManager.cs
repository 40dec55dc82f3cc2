/*
 * Persistent singleton for social features: the first instance survives scene loads, and later
 * copies destroy themselves. It finds its Google Play and Facebook controllers among its children.
 * Friend requests and shares first log an analytics event tagged with the device identifier. They
 * then go through the Google Play gift request or the share utility, using localised text.
 */
using System.Collections.Generic;
using UnityEngine;

public class SocialManager : MonoBehaviour
{
    public static SocialManager Instance;

    public struct PlayerInfo
    {
        public int Rank;
        public string Name;
        public Texture2D Avatar;
        public float BestHeight;
        public string PlayerId;
    }

    public Texture2D InviteIcon;

    private PlayController PlayObj;
    private FacebookController FacebookObj;

    private void Awake()
    {
        if (Instance != null)
        {
            // A duplicate removes its whole game object and returns before looking up any
            // controllers.
            Destroy(gameObject);
            return;
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        PlayObj = GetComponentInChildren<PlayController>();
        if (PlayObj == null) DebugConsole.L(this, "ERROR: Unable to find googleplay controler");
        FacebookObj = GetComponentInChildren<FacebookController>();
        if (FacebookObj == null) DebugConsole.L(this, "ERROR: Unable to find facebook controler");
    }

    public void Initalise()
    {
        PlayObj.Initialise();
    }

    public void SetInGame(bool on)
    {

    }

    public PlayController Play()
    {
        return PlayObj;
    }

    public void ToggleSocialFilter()
    {
        PlayObj.ToggleSocialFilter();
    }

    public void FriendRequest()
    {
        var parameters = new Dictionary<string, object>();

        parameters.Add("device", SystemInfo.deviceUniqueIdentifier);

        UnityEngine.Analytics.Analytics.CustomEvent("FriendRequest", parameters);

        int requestSize = 14;

        string requestMessage = LanguageManager.Get("S_BEAT_ME");
        string requestData = "GIFT_PAYLOAD";

        SA_Singleton<GooglePlayManager>.Instance.SendGiftRequest(GPGameRequestType.TYPE_WISH, requestSize, InviteIcon, requestMessage, requestData);
    }

    public void ShareFacebook()
    {
        // Facebook sharing takes the same path as ShareOther, so it logs the ShareOther event.
        ShareOther();
    }

    public void ShareOther()
    {
        var parameters = new Dictionary<string, object>();

        parameters.Add("device", SystemInfo.deviceUniqueIdentifier);

        UnityEngine.Analytics.Analytics.CustomEvent("ShareOther", parameters);

        // Watermark runs first so that, when watermarking is on, the shared image is the scaled
        // and marked capture.
        ScreenshotManager.Instance.Watermark();
        // LastScore is formatted with four digits and a literal m, so 42 becomes 0042m, placed
        // between two localised strings.
        string text = LanguageManager.Get("S_SHARE_1") + PlayObj.LastScore.ToString("0000m") + LanguageManager.Get("S_SHARE_2");
        UM_ShareUtility.FacebookShare(text, ScreenshotManager.Instance.LastScreenshot().Screenshot);
    }
}
