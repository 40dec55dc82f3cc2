/*
 * Provides a singleton that hides the end-game panel in Awake and toggles it in ShowResults.
 * Turning the panel on runs EndGamePanel's enable-time setup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MessagingManager : MonoBehaviour 
{
    public static MessagingManager Instance;
    public EndGamePanel EndGamePanel;
    public UIAnimator UIAnim;

    private IEnumerator mCurTimer;

	void Awake () 
    {
        Instance = this;
        EndGamePanel.gameObject.SetActive(false);
	}

    public void ShowResults(bool on)
    {
        EndGamePanel.gameObject.SetActive(on);
    }
}
