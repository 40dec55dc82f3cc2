/*
 * Runs a paged intro. Each NextPage call slides PagesRoot left to the next entry in PageCentre,
 * and the call made on the last page starts a screen transition and removes the intro. Music is
 * muted while the intro exists and unmuted when it ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IntroHandler : MonoBehaviour 
{
    public RectTransform PagesRoot;
    public int TotalPages = 3;
    public GameObject ProgHint;
    public List<float> PageCentre;

    private WaitForFixedUpdate mWait;
    private float mScrollTargetX;
    private int mCurPage;
    private bool mAnimating;

    void Awake() 
    {
        MusicManager.Instance.MuteMusic(true);
        mWait = new WaitForFixedUpdate();
	}

    IEnumerator EndCutscene()
    {
        yield return new WaitForSeconds(0.3f);
        // Destroy takes effect at the end of the frame, so the unmute below still runs.
        Destroy(gameObject);

        MusicManager.Instance.MuteMusic(false);
    }

    IEnumerator AnimatePage()
    {
        mAnimating = true;
        ProgHint.SetActive(false);

        mScrollTargetX = -PageCentre[mCurPage];
        Vector3 targ = new Vector3(mScrollTargetX, PagesRoot.localPosition.y);
        
        // Moves 20% of the remaining gap each fixed step and stops once x is within 0.1 of the
        // target.
        while (Mathf.Abs(PagesRoot.localPosition.x - mScrollTargetX) > 0.1f)
        {
            PagesRoot.localPosition = Vector3.Lerp(PagesRoot.localPosition, targ, 0.2f);
            yield return mWait;
        }

        // The page index advances only after the scroll settles, and calls made during a scroll
        // are ignored.
        mCurPage++;
        ProgHint.SetActive(true);
        mAnimating = false;
    }

    public void NextPage()
    {
        // With TotalPages 3, the first two calls scroll using PageCentre[0] and PageCentre[1] and
        // the third ends the intro, so PageCentre needs at least TotalPages - 1 entries.
        if (mCurPage == TotalPages - 1)
        {
            ScreenManager.Instance.DoTransition(true);
            StartCoroutine(EndCutscene());
        }
        else if (!mAnimating)
        {
            SFXManager.Instance.Play(FXType.PageTurn, 1.0f, Camera.main.gameObject);
            StartCoroutine(AnimatePage());
        }
    }
}
