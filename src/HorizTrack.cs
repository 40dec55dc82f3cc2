/*
 * Moves the camera with a Rigidbody target in physics steps. The camera keeps its starting offset
 * from the target, plus a vertical lead that eases upward while the target rises and downward
 * while it falls. A weather object is kept at a fixed offset from the camera. Awake also fixes the
 * camera depth and keeps the screen awake.
 */
using UnityEngine;
using DG.Tweening;

public class HorizTrack : MonoBehaviour {
	
	public Rigidbody Target;
	public GameObject Weather;
	public float iOSDist;

	float mCurYOffset;
	public float MaxY = 3.52f;
	public float MinY = -2.35f;

	Vector3 mWeatherOffset;
	Vector3 mOffset;

	void Awake() {
		Vector3 t = transform.position;
		t.z = 7.16f;
		transform.position = t;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	void Start() {
		if(Target == null)
			Debug.LogError ("You need to assign the Target variable in the FixedDistanceTrack behaviour.");
		
		// Both offsets come from the scene layout at start and stay fixed afterward.
		mOffset = transform.position - Target.transform.position;
		mWeatherOffset = Weather.transform.position - transform.position;
	}

	Vector3 targ;
	void FixedUpdate() {
		Vector3 tempvec = mWeatherOffset;
		// While the target is not moving right, the weather sits 25 units further left.
		if (Target.velocity.x < .001f) {
			tempvec.x = tempvec.x - 25f;
			Weather.transform.position = tempvec;
		}
		Weather.transform.position = transform.position + tempvec;

		// The lead rises at 1% of the gap per step and falls at 2%, so drops are followed faster
		// than climbs.
		if (Target.velocity.y >= 0)
			mCurYOffset = Mathf.Lerp(mCurYOffset, MaxY, 0.01f);
		else
			mCurYOffset = Mathf.Lerp(mCurYOffset, MinY, 0.02f);

		targ = Target.transform.position + mOffset;
		targ.y += mCurYOffset;
		// -10.5 is the lowest height the camera may reach.
		if (targ.y <= -10.5f)
			targ.y = -10.5f;
		transform.position = targ;
	}
}
