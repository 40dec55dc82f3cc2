/*
 * Moves the object each frame, either swinging between start plus Position and start minus
 * Position, or drifting at Position per second. It also adds Rotation degrees per second and can
 * turn to face the same way as the main camera.
 */
using UnityEngine;

public class Mover : MonoBehaviour
{
    public Vector3 Position;
    public Vector3 Rotation;
    private Vector3 mTarget;
    private Vector3 mStart;

    public float PingPongSpeed;

    private int mDir = 1;

    public bool CameraFacing = true;

    private Camera mCam;

    void Awake()
    {
        mCam = Camera.main;
        mStart = transform.position;
        mTarget = mStart + Position;
    }

    void Update()
    {
        if (PingPongSpeed != 0)
        {
            // Covers PingPongSpeed of the remaining distance each frame, so 0.1 moves a tenth of
            // the way; within 0.1 units, the target flips to the other side of the start.
            transform.position = Vector3.Lerp(transform.position, mTarget, PingPongSpeed);
            if((transform.position - mTarget).magnitude < 0.1f)
            {
                mDir = -mDir;
                mTarget = mStart + Position * mDir;
            }
              
        }
        else transform.position += Position * Time.deltaTime;

        Vector3 v = transform.rotation.eulerAngles;
        v += Rotation * Time.deltaTime;
        transform.rotation = Quaternion.Euler(v);

        if(CameraFacing)
            this.transform.LookAt(this.transform.position + mCam.transform.rotation * Vector3.forward, mCam.transform.rotation * Vector3.up);
    }
}
