/*
 * Fires a named Animator trigger on another object when a collider whose layer number equals
 * LayerMask enters this trigger.
 */
using UnityEngine;

public class AnimTrigger : MonoBehaviour
{
    public GameObject AnimController;
    public int LayerMask = 9;
    public string TriggerName;
    public bool OneShot;

	Animator mAnimator;

    void Start()
    {
		mAnimator = AnimController.GetComponent<Animator> () ;
    }


    void OnTriggerEnter(Collider c)
    {
        if (c.gameObject.layer == LayerMask)
        {
            mAnimator.SetTrigger(TriggerName);
        }
    }
}
