/*
 * A MonoBehaviour whose Awake and ShareScreenshot bodies are empty, so calls do nothing.
 */
using UnityEngine;

public class FacebookController : MonoBehaviour 
{
	void Awake () 
	{
	}

    public void ShareScreenshot()
    {
    }
}
