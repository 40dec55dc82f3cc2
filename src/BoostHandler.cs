/*
 * Drives a two-stage boost control: the first Move detaches the player and fades in a meter, and
 * each later Move fires a downward boost once the meter is full. The meter is FillImage's y scale.
 * A boost empties it, and Update refills it each frame until it reaches the size captured in
 * Awake. Reset restores the starting state and clears swipe focus, which EnableControls hands back
 * to this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class BoostHandler : MonoBehaviour 
{
    public static BoostHandler Instance;
    public RectTransform FillImage;

    private CanvasGroup mVisuals;
    private Animator mAnimator;
    private GameObject mUIElement;

    /// <summary>
    /// Full-meter scale, read from FillImage before anything changes it; RechargeMeter clamps to
    /// this value.
    /// </summary>
    private Vector2 mChargedSize;
    private Player mPlayer;

    /// <summary>
    /// Extra refill per frame, filled from the upgrade state by Reset.
    /// </summary>
    private float mBoostUpgradeAmt;

    private bool mPlayerJumped;
    private bool mBoostAvailable;

	// Use this for initialization
	void Awake() 
    {
        Instance = this;

        mAnimator = GetComponent<Animator>();
        mVisuals = GetComponentInChildren<CanvasGroup>();

        mUIElement = transform.GetChild(0).gameObject;

        mChargedSize = FillImage.localScale;
        mPlayer = Player.Instance;

        Reset();
	}

    void Update()
    {
        // Refill is counted per frame, not per second. With a full y scale of 1 and no upgrade,
        // 0.0005 per frame takes 2000 frames, about 33 seconds at 60 fps.
        if (!mBoostAvailable)
        {
            //If the boost is not available then increment the power progress
            RechargeMeter(0.0005f + mBoostUpgradeAmt);
        }
    }

    IEnumerator FadeBarIn()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        // Alpha rises by 0.1 each frame, so the fade takes about ten frames; the final assignment
        // removes any float overshoot past 1.
        while (mVisuals.alpha < 1.0f)
        {
            mVisuals.alpha += 0.1f;
            yield return wait;
        }
        mVisuals.alpha = 1.0f;
    }

    public void Move()
    {
        if (!mPlayerJumped)
        {
            mPlayer.JumpOffSledge();        //Detatch the player from the sledge
            mPlayerJumped = true;            

            // Marks the boost as ready on the jump itself, so the next Move can plunge without
            // waiting for a recharge.
            mBoostAvailable = true;

            StartCoroutine(FadeBarIn());
        }
        else if (mBoostAvailable)           //If the boost is available initiate a plunge
        {
            mPlayer.DoDownBoost();
            // Only the y scale drops to zero, so the bar empties vertically and keeps its width.
            FillImage.localScale = new Vector2(mChargedSize.x, 0.0f);
            mBoostAvailable = false;

            mAnimator.enabled = false;
            // Disabling the animator freezes it mid-pose, so the rotation is reset to zero here.
            transform.eulerAngles = Vector3.zero;

            SFXManager.Instance.Play(FXType.PlayerFall, 1.0f, Camera.main.gameObject);
        }
    }

    public void RechargeMeter(float amt)
    {
        // Refill stops while a boost is ready; it resumes only after Move spends the boost.
        if (mBoostAvailable) return;

        FillImage.localScale += new Vector3(0, amt);

        if (FillImage.localScale.y >= mChargedSize.y)
        {
            FillImage.localScale = mChargedSize;
            mBoostAvailable = true;
            mAnimator.enabled = true;

            SFXManager.Instance.Play(FXType.Sting, 1.0f, Camera.main.gameObject);
        }
    }

    public void Reset()
    {
        mPlayerJumped = false;
        mBoostAvailable = false;
        
        // The bar is set back to its full size, but the boost stays unavailable until
        // RechargeMeter's threshold check passes.
        FillImage.localScale = mChargedSize;

        UpgradeManager.Instance.GetBoostAmount(ref mBoostUpgradeAmt);

        SwipeControl.Instance.SetFocus(null);
        mVisuals.alpha = 0.0f;
    }

    public void EnableControls()
    {
        SwipeControl.Instance.SetFocus(gameObject);
    }
}
