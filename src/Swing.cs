using UnityEngine;

public class Swing : MonoBehaviour
{
	public float Speed = 1;
	
	public Vector3 MaxRotation = new Vector3 (0, 0, 30);

	void Update ()
	{
		transform.eulerAngles += MaxRotation*  Mathf.Sin(Time.time * Speed);
	}
}
