/*
 * Every two seconds, once the player is past x 200, gives each hidden hostile a chance to appear
 * 12 units ahead of the player. It also hides any hostile the player has passed by more than 12
 * units. The chance of appearing rises with the distance travelled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HostileManager : MonoBehaviour
{
    public List<GameObject> Hostiles;

    private Player mPlayer;
    private float mPlayerX;

    void Awake()
    {
        mPlayer = Player.Instance;

        // init as disabled
        foreach (var item in Hostiles)
        {
            item.SetActive(false);
        }
    }

    void OnEnable()
    {
        StartCoroutine(UpdateRun());
    }

    private IEnumerator UpdateRun()
    {
        var wait = new WaitForSeconds(2.0f);
        while (true)
        {
            mPlayerX = mPlayer.Position().x;
            UpdateHostiles();
            yield return wait;
        }
    }

    private void UpdateHostiles()
    {
        // bit of dedicated help 
        if (mPlayerX < 200.0f)
        {
            return;
        }

        GameObject o;
        Vector3 pos;
        // Random.Range(0, rangeMax) with ints picks from 0 to rangeMax-1, so rolling 1 has a
        // chance of 1 in rangeMax: 5% by default, rising to 25% past x 1000.
        int rangeMax = 20;

        // raise the spawn chance the further the player gets
        if (mPlayerX > 1000.0f)
        {
            rangeMax = 4;
        }
        else if (mPlayerX > 800.0f)
        {
            rangeMax = 6;
        }
        else if (mPlayerX > 500.0f)
        {
            rangeMax = 15;
        }

        for (int i = 0; i < Hostiles.Count; ++i)
        {
            o = Hostiles[i];
            // if its disabled, give it a chance to appear, otherwise remove
            if (!o.activeInHierarchy
                && Random.Range(0, rangeMax) == 1)
            {
                pos = o.transform.position;
                pos.x = mPlayerX + 12.0f;
                o.transform.position = pos;
                o.SetActive(true);
            }
            else
            {
                // Hidden hostiles that missed the roll also reach this branch; hiding them again
                // changes nothing.
                if (mPlayerX > o.transform.position.x + 12.0f)
                {
                    o.SetActive(false);
                }                
            }
        }
    }
}
