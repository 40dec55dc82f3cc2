/*
 * Runs the intro chase. Each physics step, the Dummy object eases toward a point just ahead of the
 * player; after Finished, it pushes forward instead. Finished also enables DynamicHandler and
 * hides this object three seconds later, and Reset puts everything back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IntroDinoHandler : MonoBehaviour {

    public static IntroDinoHandler Instance;

    public GameObject DynamicHandler;
    public List<GameObject> Dinos;
    public GameObject Dummy;
    bool mFinished = false;

	void Awake ()
    {
        Instance = this;
        Reset();
    }

    void FixedUpdate ()
    {
        Vector3 vec = Dummy.transform.position;
        Vector3 player = Player.Instance.Position();

        if (!mFinished)
        {
            // Closes 20% of the remaining gap per step toward player x + 1, so a gap of 10 becomes
            // 8.
            vec.x = Mathf.Lerp(vec.x, player.x + 1, 0.2f);
            Dummy.transform.position = vec;
        }
        else //move the dinos forward to collide with the player seems prettier
        {
            vec.x += 0.8f;
            Dummy.transform.position = vec;
        }
	}

    IEnumerator DelayedCleanup()
    {
        yield return new WaitForSeconds(3);
        this.gameObject.SetActive(false);
    }

    public void Finished()
    {
        // The guard means repeated dino hits start only one cleanup.
        if (!mFinished)
        {
            mFinished = true;
            DynamicHandler.SetActive(true);
            StartCoroutine(DelayedCleanup());
        }
    }

    public void Reset()
    {
        DynamicHandler.SetActive(false);
        DynamicsManager.Instance.Reset();
        this.gameObject.SetActive(true);
        this.StopAllCoroutines();
        mFinished = false;
        for (int i = 0; i < Dinos.Count; i++)
        {
            Dinos[i].SetActive(false);
            Dinos[i].SetActive(true);
        }
    }
}
