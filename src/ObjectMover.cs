/*
 * Bobs the object around its start position along BounceAmt using a sine of time at BounceRate,
 * and adds RotationRate to its local euler angles every frame.
 */
using UnityEngine;

public class ObjectMover : MonoBehaviour
{
    private Vector3 mStartingPos;

    public Vector3 BounceAmt = Vector3.zero;
    public float BounceRate = 1.0f;
    
    public Vector3 RotationRate = Vector3.zero;

    void Start()
    {
        mStartingPos = transform.position;
    }

    void Update()
    {
        transform.position = mStartingPos + BounceAmt * Mathf.Sin(Time.time * BounceRate);

        transform.localEulerAngles += RotationRate;
    }
}
