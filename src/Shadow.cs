using UnityEngine;

/// <summary>
/// Keeps this object at its starting offset from ToTrack in world space.
/// </summary>
public class Shadow : MonoBehaviour {
	public GameObject ToTrack;

	Vector3 mOffset;

	void Awake () {
		mOffset = transform.position - ToTrack.transform.position;
		// Unparenting stops the parent's rotation and scale from moving it.
		transform.parent = null;
	}
	
	void FixedUpdate () {
		transform.position = ToTrack.transform.position + mOffset;	
	}
}
