/*
 * Rocks the object about its starting rotation by up to MaxRotation degrees, following a sine of
 * time scaled by Speed.
 */
using UnityEngine;

public class Swing : MonoBehaviour
{
	public float Speed = 1;
	
	public Vector3 MaxRotation = new Vector3 (0, 0, 30);

	private Vector3 mStartRotation;

	void Start ()
	{
		mStartRotation = transform.eulerAngles;
	}

	void Update ()
	{
		transform.eulerAngles = mStartRotation + MaxRotation*  Mathf.Sin(Time.time * Speed);
	}
}
