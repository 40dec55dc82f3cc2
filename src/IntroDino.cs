/*
 * An intro dino that unparents itself when the player's layer-9 collider enters it and tells the
 * IntroDinoHandler two levels up that the chase is finished. It rejoins its original parent at its
 * original local position once the player is 10 units away along x or lands. Disabling it restores
 * that placement at once.
 */
using UnityEngine;
using System.Collections;

public class IntroDino : MonoBehaviour {

    private IntroDinoHandler mHandler;
    private Player mPlayer;
    private Animator mAnimator;
    private GameObject mParent;
    private Vector3 mLocalPos;

    void Awake()
    {
        mParent = transform.parent.gameObject;
        mLocalPos = transform.localPosition;
        mAnimator = GetComponentInChildren<Animator>();
    }

    void OnDisable()
    {
        transform.parent = mParent.transform;
        transform.localPosition = mLocalPos;
    }

	void Start ()
    {
        // The handler lookup assumes the dino sits under a child of the handler's object.
        mHandler = transform.parent.gameObject.transform.parent.gameObject.GetComponent<IntroDinoHandler>();
        mPlayer = Player.Instance;
	}

    void OnTriggerEnter(Collider c)
    {
        if (c.gameObject.layer == 9) //player
        {
            transform.parent = null;
            mHandler.Finished();
            StartCoroutine(WaitForReset());
        }
    }

    IEnumerator WaitForReset()
    {
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        // The loop ends as soon as either the gap reaches 10 or the player is no longer in the
        // air.
        float dist = Mathf.Abs(transform.position.x - mPlayer.Position().x);
        while (dist < 10 && Player.Instance.InAir())
        {
            dist = Mathf.Abs(transform.position.x - mPlayer.Position().x);
            yield return wait;
        }
        transform.parent = mParent.transform;
        transform.localPosition = mLocalPos;
    }
}
