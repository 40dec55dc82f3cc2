using UnityEngine;

/// <summary>
/// Removes only this component on Awake; AltText is not read here.
/// </summary>
public class WebGLText : MonoBehaviour 
{
    public string AltText;

	// Use this for initialization
	void Awake () 
    {
        Destroy(this);    
	}
}
