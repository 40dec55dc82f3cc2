using UnityEngine;

public class AudioListenerTracker : MonoBehaviour {
	HorizTrack mCamera;

	// Use this for initialization
	void Start () {
		mCamera = Camera.main.GetComponent<HorizTrack>();
	}
	
	// Update is called once per frame
	void Update () {
		// Moves to the body the main camera follows, every frame.
		transform.position = mCamera.Target.transform.position;
	}
}
