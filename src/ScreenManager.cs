/*
 * Switches between the title and game UI behind an animated mask. AnimateMask grows the mask to
 * cover the screen or shrinks it to uncover, spinning it and holding mTransitioning while it runs,
 * and SetTransitionState snaps the mask to its end size. A transition covers the screen, waits for
 * that animation, shows an interstitial on every such transition except the first, and then
 * TransitionFinished swaps screens and uncovers.
 */
using UnityEngine;
using System.Collections;

public class ScreenManager : MonoBehaviour 
{
	public static ScreenManager Instance;
	public GameObject LoadingScreen;
	public RectTransform LoadingMask;
	public GameObject TitleScreen;
	public GameObject GameUI;
	public GameObject ShopUI;
	public PowerBarHandler PowerBarHandler;
    public Camera UICam;
    

	private GameObject mContent;
	private WaitForEndOfFrame mFrameWait;
	private Vector2 mTransitionSpeed = new Vector2 (300, 300);
	private float mDimension = 4500;
	private bool mOnTitle;
	private bool mTransitioning;
    private bool mTransitionOn = true;
    private bool mDoneIntro;


    
    void Awake()
    {
        Instance = this;
		mContent = LoadingMask.GetChild (0).gameObject;
		mOnTitle = true;
		// Starts fully covered; TransitionFinished then shows the title screen and uncovers it.
		SetTransitionState (true);
		TransitionFinished ();
		mFrameWait = new WaitForEndOfFrame ();
    }



	IEnumerator  AnimateMask(bool on)
	{
		mTransitioning = true;

		if(on)
		{
			while(LoadingMask.sizeDelta.x < mDimension)
			{
				// Content is taken out of the mask while the mask is resized and rotated, then put
				// back, so it stays still on screen. Each frame adds 300 × timeScale per axis and
				// 10°, so growing from 0 to 4500 takes 15 frames at normal time.
				mContent.transform.SetParent(LoadingMask.transform.parent);
				LoadingMask.sizeDelta += (mTransitionSpeed * Time.timeScale);
				LoadingMask.eulerAngles += new Vector3(0,0,10);
				mContent.transform.SetParent(LoadingMask.transform);
				yield return new WaitForEndOfFrame();
			}

			SetTransitionState(true);

		}else{

			while(LoadingMask.sizeDelta.x > 0)
			{
				mContent.transform.SetParent(LoadingMask.transform.parent);
				LoadingMask.sizeDelta -= (mTransitionSpeed * Time.timeScale);
				LoadingMask.eulerAngles -= new Vector3(0,0,10);
				mContent.transform.SetParent(LoadingMask.transform);
				yield return new WaitForEndOfFrame();
			}
			SetTransitionState(false);
		}
		mTransitioning = false;
    }

	/// <summary>
	/// Snaps the mask to its end size and records mTransitionOn, which decides the direction of the
	/// next AnimateMask.
	/// </summary>
	private void SetTransitionState(bool on)
	{
		if(on)
		{
			LoadingMask.sizeDelta = new Vector2(mDimension, mDimension);
			LoadingScreen.SetActive(true);
		}else{
			LoadingMask.sizeDelta = Vector2.zero;
			LoadingScreen.SetActive(false);
		}
        mTransitionOn = on;
		
	}

	IEnumerator WaitForTransitionAndShowAdd()
	{
		while(mTransitioning == true)
		{
			yield return mFrameWait;
		}
		if(mDoneIntro)
		{
			MarsAdManager.Instance.ShowInterstitial();
		}
		mDoneIntro = true;
		TransitionFinished();

	}
	private void ToggleScreen()
	{
		if(mOnTitle)
		{
			TitleScreen.SetActive (true);
			GameUI.SetActive (false);
			ShopUI.SetActive (false);
			MusicManager.Instance.SetTrack (MusicManager.Track.Title);
		}else{
			GameUI.SetActive(true);
			ShopUI.SetActive(false);
			TitleScreen.SetActive(false);
			PowerBarHandler.Reset();
			MusicManager.Instance.SetTrack (MusicManager.Track.InGame);
		}
	}
	public void DoTransition(bool title)
	{
		//make snap play the fade
		if(mOnTitle && !title)
		{
			// Going from title to game skips the mask and swaps screens directly.
			mOnTitle = title;
			ToggleScreen();
		}else{
			mOnTitle = title;
			

			LoadingScreen.SetActive(true);
			// After a completed transition the mask is off, so this call covers. AnimateMask sets
			// mTransitioning before its first yield, so the wait started below sees the animation
			// as running.
			StartCoroutine(AnimateMask (!mTransitionOn));
			if(mOnTitle)
			{
				MusicManager.Instance.SetTrack (MusicManager.Track.Title);
			}else{
				MusicManager.Instance.SetTrack (MusicManager.Track.InGame);
            }

			StartCoroutine(WaitForTransitionAndShowAdd());
		}
	}

	public void TransitionFinished()
	{
		ToggleScreen();
        StartCoroutine (AnimateMask (!mTransitionOn));
	}

    public bool TransitionInProgress()
    {
        return mTransitioning;
    }

}
