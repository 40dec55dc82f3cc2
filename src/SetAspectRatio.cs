using UnityEngine;

public class SetAspectRatio : MonoBehaviour {
	
	public float TargetAspectRatio = 16/9f;
	// Use this for initialization
	void Start () {
		// Forces this aspect whatever the screen shape; the default 16:9 is about 1.78.
		GetComponent<Camera>().aspect = TargetAspectRatio;
	}
}
