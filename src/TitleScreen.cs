/*
 * Drives the title screen. Update shows the social buttons only while play services are connected,
 * TutorialCheck shows the tutorial the first time and otherwise starts the game, and the remaining
 * methods open leaderboards, achievements or outside links.
 */
using UnityEngine;
using System.Collections.Generic;

public class TitleScreen : MonoBehaviour 
{

    public GameObject Tutorial;
    public List<GameObject> SocialButtons;
    private SocialManager mSm;

	// Use this for initialization
	void Awake () 
    {
        Tutorial.SetActive(false);
	}

    void Start()
    {
        mSm = SocialManager.Instance;
    }

    void Update()
    {
        if(mSm.Play().IsConnected())
        {
            // The first button's state stands for the whole list, so SetActive is called only when
            // the connection state changes.
            if(!SocialButtons[0].activeInHierarchy)
            {
                SetSocialButtonsActive(true);
            }
        }else{
            
            if(SocialButtons[0].activeInHierarchy)
            {
                SetSocialButtonsActive(false);
            }
        }
    }

    private void SetSocialButtonsActive(bool on)
    {
        for(int i = 0; i < SocialButtons.Count; i++)
        {
            SocialButtons[i].SetActive(on);
        }
    }

    public void TutorialCheck()
    {
        // The shown flag is saved as soon as the tutorial opens, so it is not shown again;
        // StartGame later hides it.
        if(!SaveLoadManager.Instance.LoadTutorialShown())
        {
            Tutorial.SetActive(true);
            SaveLoadManager.Instance.SaveTutorialShown();
        }else{
            StartGame();
        }
    }

	public void StartGame()
	{
        Tutorial.SetActive(false);
		ScreenManager.Instance.DoTransition (false);
	}

    public void ShowAchievements()
    {
        SocialManager.Instance.Play().ShowAchievements();
    }

    public void ShowLeaderboards()
    {
        SocialManager.Instance.Play().ShowLeaderboards();
    }

    public void ShowExternalURL(string url)
    {
        //analytics
        const string EVENT_NAME = "showExternalURL";

        // Logs an analytics event with the device identifier and the link before opening it.
        var eventData = new Dictionary<string, object>();
        eventData.Add("device", SystemInfo.deviceUniqueIdentifier);
        eventData.Add("url", url);
        UnityEngine.Analytics.Analytics.CustomEvent(EVENT_NAME, eventData);

        Application.OpenURL(url);
    }

    public void RateGame()
    {
        Application.OpenURL("market://details?id=com.dalvivia.roxchristmas");
    }
}
