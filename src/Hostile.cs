/*
 * Switches its Animator off while its first child renderer is off-screen, and kills the player on
 * any trigger entry, whatever the collider's layer.
 */
using UnityEngine;

public class Hostile : MonoBehaviour {

    private Animator mAnimator;
    private Renderer mRenderer;

    void Start()
    {
        mAnimator = GetComponent<Animator>();
        mRenderer = GetComponentInChildren<Renderer>();
    }

    void Update()
    {
        if (!mRenderer.isVisible)
        {
            mAnimator.enabled = false;
        }
        else
        {
            mAnimator.enabled = true;
        }
    }

    void OnTriggerEnter(Collider c)
    {
        Player.Instance.Dead();
    }
}
