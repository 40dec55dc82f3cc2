/*
 * Physics sledge that carries the player child. Go starts the run and an Accelerate coroutine that
 * pushes the body forward. FixedUpdate holds the sledge's heading, limits its pitch, deactivates
 * it after a fall and fades the runner sound with ground contact. Hitting an object on layer 10
 * throws the sledge into a spin and, if the player is still parented to it, calls
 * Player.CrashAndBurn. Reset restores the start pose and makes the player kinematic; Start calls
 * it, so the references cached in Awake must exist first.
 */
using UnityEngine;
using System.Collections;

public class Sledge : MonoBehaviour 
{
    public static Sledge    Instance;
    Collider                mPlayerCollider;
    Rigidbody               mPlayerRigidbody;
    Rigidbody               mRigidBody;
    AudioSource             mAudio;
    Vector3                 mStartPos;
    Vector3                 mRot;
    Quaternion              mStartRot;
    bool                    mPlayerOn;
    bool                    mInContact;

    void Awake()
    {
        Instance = this;

        mStartPos = transform.position;
        mStartRot = transform.rotation;

        // The player is found among this object's children; its collider and rigidbody are
        // switched by Reset.
        GameObject playerRef = GetComponentInChildren<Player>().gameObject;
        mPlayerCollider = playerRef.GetComponent<Collider>();
        mPlayerRigidbody = playerRef.GetComponent<Rigidbody>();
        mAudio = GetComponent<AudioSource>();
        mAudio.enabled = false;
        mRigidBody = GetComponent<Rigidbody>();
        // Caps how fast the sledge can spin while riding.
        mRigidBody.maxAngularVelocity = 1;
    }

    void Start()
    {
        Reset();
    }

    void FixedUpdate()
    {
        // clamps
        mRot = mRigidBody.transform.eulerAngles;
        // Yaw is fixed at 90 and roll at 0, and pitch stays within 35 degrees either side of
        // level. eulerAngles reports 0 to 360, so a pitch of 50 clamps to 35 and 300 clamps to
        // 325.
        mRot.y = 90;
        mRot.z = 0;
        if (mRot.x >= 0 && mRot.x < 35)
        {

        }
        else if (mRot.x > 325 && mRot.x < 360)
        {

        }
        else
        {
           if (mRot.x < 180)
          {
                mRot.x = Mathf.Clamp(mRot.x, 0, 35);
            }
            else
            {
                mRot.x = Mathf.Clamp(mRot.x, 325, 360);
            }
        }

        mRigidBody.transform.eulerAngles = mRot;

        // Falling below -17 hides the sledge; Reset makes it active again.
        if (transform.position.y < -17)
        {
            this.gameObject.SetActive(false);
        }

        // control audio
        if (mPlayerOn)
        {
            // Volume moves 0.01 per physics step, reaching about 0.1 after ten steps of contact
            // and fading back toward 0 while airborne.
            if (mInContact && mAudio.volume < 0.1f)
            {
                mAudio.volume += 0.01f;
            }
            else if (!mInContact && mAudio.volume > 0.0f)
            {
                mAudio.volume -= 0.01f;
            }
        }
    }

    IEnumerator Accelerate(float mult)
    {
        // Example: mult 0.5 applies a push of 50 after the delay, then 15 more on each of the next
        // 50 physics steps.
        yield return new WaitForSeconds(0.7f);
        mAudio.enabled = true;
        mRigidBody.AddForce(transform.forward * (100 * mult));
        int frames = (int)(100.0f * mult);
        while (frames > 0)
        {
            yield return new WaitForFixedUpdate();
            mRigidBody.AddForce(transform.forward * 15.0f);
            frames--;
        }
    }

    void OnCollisionEnter(Collision c)
    {
        // collide with goal, end game and crash
        if (c.gameObject.layer == 10)
        {
            // play impact sound
            if (mRigidBody.velocity.magnitude > 10.0f)
            {
                SFXManager.Instance.Play(FXType.Impacts, 0.8f, gameObject);
            }

            mPlayerOn = false;
            mAudio.enabled = false;

            // if player on sledge crash and burn
            if (mPlayerRigidbody.transform.parent == transform)
            {
                Player.Instance.CrashAndBurn();
                // Freeing all constraints lets the backward throw and spin act on every axis; the
                // sledge gets the same throw with or without the player.
                mRigidBody.constraints = RigidbodyConstraints.None;
                mRigidBody.velocity = new Vector3(0, 0, Random.Range(-5, -10));
                mRigidBody.angularVelocity = new Vector3(2000, 0, 0);
            }
            else
            {
                mRigidBody.constraints = RigidbodyConstraints.None;
                mRigidBody.velocity = new Vector3(0, 0, Random.Range(-5, -10));
                mRigidBody.angularVelocity = new Vector3(2000, 0, 0);
            }
        }
        else
        {
            // Any collision off layer 10 counts as ground contact for the audio fade.
            mInContact = true;
        }
    }

    void OnCollisionExit(Collision c)
    {
        mInContact = false;
    }

    // starts sledge and player rolling to the right
    public void Go(float val)
    {
        // Marks the level as in play before the player and sledge start moving.
        LevelManager.Instance.InPlay = true;
        mPlayerOn = true;
        Player.Instance.Go(val);
        StartCoroutine(Accelerate(val));
    }

    public bool PlayerOnSledge()
    {
        return mPlayerOn;
    }

    public void Reset()
    {
        gameObject.SetActive(true);
        // While riding, the player has no collider and is kinematic, so it moves only with the
        // sledge.
        mPlayerCollider.enabled = false;
        mPlayerRigidbody.isKinematic = true;
        mRigidBody.velocity = Vector3.zero;
        mRigidBody.angularVelocity = Vector3.zero;
        transform.position = mStartPos;
        transform.rotation = mStartRot;
        mPlayerOn = false;
        mAudio.enabled = false;
        // Starts in contact so the sound can ramp up as soon as the run begins.
        mInContact = true;
    }
}
