using UnityEngine;

/// <summary>
/// Removes its whole GameObject as soon as it wakes.
/// </summary>
public class DestroyNoWeb : MonoBehaviour 
{

	// Use this for initialization
	void Awake () 
    {
        Destroy(gameObject);	
	}
}
