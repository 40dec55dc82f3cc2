/*
 * Drives the rider through one run. It rides the sledge as a kinematic child with its collider
 * off, until LeaveSledge detaches it and gives it the sledge's velocity plus an upward push. While
 * mInPlay is set (from Go until EndRun), Update feeds distance, play time and air time into
 * StatsManager. Update ends the run through LevelManager.GameOver on death, on a fall below -17,
 * or after a second stopped on the ground. Ground contact is a count of collision enters minus
 * exits, and InAir and ForwardVel read the sledge or the rider depending on whether it is still
 * parented. Reset puts the rider back at its start pose on the sledge and clears the run flags.
 */
using UnityEngine;

/// <summary>
/// The rider. It waits on the sledge until the launch, jumps off on the first tap, then bounces
/// along the track on its own rigidbody, counting the run's stats until the run ends.
/// </summary>
public class Player : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last Player to wake replaces any earlier one.
    /// </summary>
    public static Player Instance;

    public float JumpSpeed = 6.0f;
    public float CrashSpeed = 8.0f;
    public float DownBoostSpeed = 25.0f;
    public float DownBoostForward = 3.0f;
    public float CreatureBounce = 10.0f;
    public float ScreenshotDelay = 0.5f;

    private Rigidbody mRigidBody;
    private Collider mCollider;
    /// <summary>
    /// The parent at Awake is taken as the sledge; Reset reattaches to it, and InAir and ForwardVel
    /// compare the current parent against it.
    /// </summary>
    private Transform mSledge;
    private Rigidbody mSledgeBody;
    private Vector3 mStartPos;
    private Quaternion mStartRot;
    private GameObject mHat;

    private bool mInPlay;
    private bool mJumped;
    private bool mDead;
    /// <summary>
    /// Colliders touching right now; zero while off the sledge means airborne.
    /// </summary>
    private int mContacts;
    /// <summary>
    /// Consecutive seconds grounded and slow after the jump; any frame that breaks the condition
    /// sets it back to zero.
    /// </summary>
    private float mStoppedTime;

    void Awake()
    {
        Instance = this;
        mRigidBody = GetComponent<Rigidbody>();
        mCollider = GetComponent<Collider>();
        mSledge = transform.parent;
        mSledgeBody = mSledge.GetComponent<Rigidbody>();
        mStartPos = transform.localPosition;
        mStartRot = transform.localRotation;
    }

    void Start()
    {
        GameObject hat = ShopManager.Instance.GetCurrentHat();
        if (hat != null)
        {
            AddHat(hat);
        }
    }

    void Update()
    {
        if (!mInPlay)
        {
            return;
        }

        StatsManager.Instance.Distance = LevelManager.Instance.CurrentDistance;
        StatsManager.Instance.TimePlayed += Time.deltaTime;
        if (InAir())
        {
            StatsManager.Instance.AirTime += Time.deltaTime;
        }

        // The run ends when caught, fallen off the world, or stopped on the ground for a second.
        if (mJumped && !InAir() && ForwardVel() < 0.5f)
        {
            // At 60 fps this takes about 60 grounded frames in a row under 0.5 forward speed; one
            // airborne frame starts the count again.
            mStoppedTime += Time.deltaTime;
        }
        else
        {
            mStoppedTime = 0.0f;
        }

        if (mDead || transform.position.y < -17.0f || mStoppedTime >= 1.0f)
        {
            EndRun();
        }
    }

    private void EndRun()
    {
        // Update and Dead can both get here, so the flag makes GameOver fire once per run.
        if (mInPlay)
        {
            mInPlay = false;
            LevelManager.Instance.GameOver();
        }
    }

    public void Waiting()
    {
        mInPlay = false;
        mJumped = false;
        mDead = false;
    }

    public void Go(float power)
    {
        mInPlay = true;
        BoostHandler.Instance.EnableControls();
    }

    public void JumpOffSledge()
    {
        LeaveSledge(Vector3.up * JumpSpeed);
    }

    /// <summary>
    /// The sledge hit the goal with the player still on it, so the player is thrown forward.
    /// </summary>
    public void CrashAndBurn()
    {
        LeaveSledge(Vector3.up * CrashSpeed);
    }

    private void LeaveSledge(Vector3 push)
    {
        // Does nothing once the rider has left the sledge, so a second tap or a crash after
        // jumping is ignored.
        if (transform.parent != mSledge)
        {
            return;
        }

        transform.parent = null;
        mCollider.enabled = true;
        mRigidBody.isKinematic = false;
        // The rider keeps the sledge's speed: a sledge moving at (12,0,0) with JumpSpeed 6 gives
        // (12,6,0).
        mRigidBody.velocity = mSledgeBody.velocity + push;
        // Contacts from the sledge ride are dropped, so the rider starts out airborne.
        mContacts = 0;
        mJumped = true;

        float bounciness = 0.0f;
        float friction = 0.0f;
        // Both values start at zero and keep it unless the upgrades set them.
        UpgradeManager.Instance.GetPlayerPhysicsModifications(ref bounciness, ref friction);
        mCollider.material.bounciness = bounciness;
        mCollider.material.dynamicFriction = friction;

        if (!ScreenshotManager.Instance.HaveScreenShotAlready())
        {
            ScreenshotManager.Instance.Take(ScreenshotDelay);
        }
    }

    public void DoDownBoost()
    {
        Vector3 vel = mRigidBody.velocity;
        // This replaces the vertical speed rather than adding to it: with the default fields,
        // (10,4,0) becomes (13,-25,0).
        vel.y = -DownBoostSpeed;
        vel.x += DownBoostForward;
        mRigidBody.velocity = vel;
    }

    public void Dead()
    {
        mDead = true;
        mRigidBody.velocity = Vector3.zero;
        EndRun();
    }

    public bool InAir()
    {
        return transform.parent != mSledge && mContacts == 0;
    }

    public float ForwardVel()
    {
        if (transform.parent == mSledge)
        {
            return mSledgeBody.velocity.x;
        }
        return mRigidBody.velocity.x;
    }

    public Vector3 Position()
    {
        return transform.position;
    }

    public void AddHat(GameObject prefab)
    {
        if (mHat != null)
        {
            Destroy(mHat);
        }

        mHat = Instantiate(prefab);
        mHat.transform.SetParent(transform, false);
        ShopManager.Instance.SetCurrentHat(prefab);
    }

    public void Reset()
    {
        // The parent is set first, so that the local pose below is relative to the sledge.
        transform.parent = mSledge;
        transform.localPosition = mStartPos;
        transform.localRotation = mStartRot;
        mRigidBody.velocity = Vector3.zero;
        mRigidBody.angularVelocity = Vector3.zero;
        mRigidBody.isKinematic = true;
        mCollider.enabled = false;
        mContacts = 0;
        mStoppedTime = 0.0f;
        Waiting();
    }

    void OnCollisionEnter(Collision c)
    {
        // A landing: the first solid contact while in the air.
        if (InAir())
        {
            // Only the bounce count depends on play; the impact and snow effects spawn either way.
            if (mInPlay)
            {
                StatsManager.Instance.Bounces += 1;
            }

            GameObject impact = ObjectPool.Instance.GetObjectForType("Impact", true);
            impact.GetComponent<Impact>().Go(transform.position);
            GameObject snow = ObjectPool.Instance.GetObjectForType("Snow", true);
            snow.transform.position = transform.position;
        }
        // The count rises after the InAir check, so of several overlapping contacts only the first
        // counts as a landing.
        mContacts++;
    }

    void OnCollisionExit(Collision c)
    {
        // Keeps the count from going negative, for example on exits from contacts made before
        // Reset zeroed it.
        if (mContacts > 0)
        {
            mContacts--;
        }
    }

    void OnTriggerEnter(Collider c)
    {
        // Creatures live under the dynamics manager: touching one bounces the player up and pays a
        // present.
        if (c.transform.IsChildOf(DynamicsManager.Instance.transform))
        {
            Vector3 vel = mRigidBody.velocity;
            // A faster upward speed is kept: a vel.y of 14 stays 14, while -5 becomes 10.
            vel.y = Mathf.Max(vel.y, CreatureBounce);
            mRigidBody.velocity = vel;
            if (mInPlay)
            {
                StatsManager.Instance.Currency += 1;
            }
        }
    }
}
