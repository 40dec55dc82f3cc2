/*
 * Hides its object after HideTime seconds, on the first touch, or both, and either trigger runs
 * Deactivate. With an Animator, hiding replays the state that was current at enable time,
 * backwards from its end, and switches the object off once it reaches the start. Without an
 * Animator the object is switched off at once.
 */
using UnityEngine;
using System.Collections;

public class HideElement : MonoBehaviour 
{
    public float HideTime;
    public bool HideOnTouch;
    private Animator mAnimator;
    private int mAnimHash;

    void OnEnable()
    {
        mAnimator = GetComponent<Animator>();

        if (mAnimator != null)
        {
            // Records the layer-0 state playing on enable; DoAnim replays this same state when
            // hiding.
            mAnimHash = mAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash;
        }

        // A HideTime of zero turns off the timed hide.
        if (HideTime != 0)
        {
            StartCoroutine(DelayedHide());
        }

        if (HideOnTouch)
        {
            StartCoroutine(TouchHide());
        }
    }

    IEnumerator DelayedHide()
    {
        yield return new WaitForSeconds(HideTime);
        Deactivate();
    }

    IEnumerator TouchHide()
    {
        bool active = true;
        WaitForFixedUpdate wait = new WaitForFixedUpdate();

        while (active)
        {
            // Checked once per fixed step; any touch at all ends the loop.
            if (Input.touches.Length > 0)
            {
                active = false;
            }
            yield return wait;
        }

        Deactivate();
    }

    private void Deactivate()
    {
        if (mAnimator != null)
        {
            mAnimator.speed = 1.0f;

            mAnimator.SetFloat("Speed", -1.0f);
            StartCoroutine(DoAnim(false));
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    IEnumerator DoAnim(bool on)
    {
        float pos = 0;
        float end = 1.0f;

        // Hiding starts at normalized time 1 and ends at 0, while showing would run from 0 to 1.
        if (!on)
        {
            pos = 1.0f;
            end = 0;
        }

        WaitForEndOfFrame wait = new WaitForEndOfFrame();

        // Jumps to the stored state at pos. The following loop then waits each frame until the
        // normalized time is no longer past end (down to 0 when hiding) and no transition is
        // running.
        mAnimator.Play(mAnimHash, 0, pos);

        // Wait until we are not transitioning
        while (mAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > end || mAnimator.IsInTransition(0))
            yield return wait;

        if (!on)
        {
            gameObject.SetActive(false);
        }
    }
}
