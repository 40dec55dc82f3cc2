/*
 * Shows or hides a UI element by playing the Animator's starting state forward from its start or
 * backward from its end through a Speed parameter. After hiding, it deactivates ParentObj, or this
 * object when none is set.
 */
using UnityEngine;
using System.Collections;

public class UIAnimator : MonoBehaviour 
{
    public GameObject ParentObj;

    private Animator mAnimator;
    private WaitForEndOfFrame mWait;
    private int mAnimHash;

    void Awake()
    {
        mAnimator = GetComponent<Animator>();
        // Hash of the state at Awake, replayed later by Play.
        mAnimHash = mAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash;
        mWait = new WaitForEndOfFrame();
    }

    IEnumerator DoAnim(bool on)
    {
        float pos = 0;
        float end = 1f;
        if(!on)
        {
            pos = 1f;
            end = 0;
        }
        mAnimator.Play(mAnimHash, 0, pos);

        // Hiding waits until normalizedTime falls to 0 and no transition is running; showing
        // starts at 0, so the loop usually exits at once.
        while(mAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > end || mAnimator.IsInTransition(0))
        {
            yield return mWait;
        }
        
        if(!on)
        {
            EnableObject(false);
        }
        

    }

    private void EnableObject(bool on)
    {
        if(ParentObj != null)
        {
            ParentObj.SetActive(on);
        }else{
            gameObject.SetActive(on);
        }
    }

    public void Animate(bool on)
    {
        // Activated first, because the coroutine cannot start on an inactive object.
        EnableObject(true);
        mAnimator.speed = 1;
        if(!on)
        {
            mAnimator.SetFloat("Speed", -1);
        }else{
            mAnimator.SetFloat("Speed", 1);
        }
        StartCoroutine(DoAnim(on));
    }
}
