/*
 * While enabled, takes SwipeControl focus from its holder and leaves no object focused, handing
 * focus back to that holder on disable; Update retries while nothing was held.
 */
using UnityEngine;

public class InputBlocker : MonoBehaviour 
{

    GameObject mInputObject;

	// Use this for initialization
	void OnEnable () 
    {
        mInputObject = SwipeControl.Instance.GetFocus();
        SwipeControl.Instance.SetFocus(null);
	}

    void Update()
    {
        if(mInputObject == null)
        {
            mInputObject = SwipeControl.Instance.GetFocus();
            SwipeControl.Instance.SetFocus(null);
        }
    }

    void OnDisable()
    {
        SwipeControl.Instance.SetFocus(mInputObject);
        mInputObject = null;
    }
}
