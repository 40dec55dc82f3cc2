/*
 * Fills the results panel each time it is enabled. It shows distance and currency as four-digit
 * text, and a tip for runs under 200 m. When the distance beats the stored highest, it shows a
 * Best marker 0.3 seconds later. That comparison runs before ScoreManager.UpdateTotals is called.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class EndGamePanel : MonoBehaviour 
{
    public TextMeshProUGUI Distance;    
    public TextMeshProUGUI Presents;
    public GameObject Best;
    public GameObject Challenge;
    public GameObject Tip;

    void OnEnable()
    {
        float dist = StatsManager.Instance.Distance;
        // The format pads to four digits and appends the unit as a literal, so 57.4 becomes 0057m.
        Distance.text = dist.ToString("0000m");
        Presents.text = StatsManager.Instance.Currency.ToString("0000");

        if (dist < 200.0f)
            Tip.SetActive(true);
        else
            Tip.SetActive(false);

        if (StatsManager.Instance.Distance > StatsManager.Instance.FromHighestArray(StatsManager.StatType.Distance))
        {
            StartCoroutine(DelayActive());
        }
        else
        {
            Best.SetActive(false);
        }

        // The challenge element is hidden on every enable.
        Challenge.SetActive(false);

        ScoreManager.Instance.UpdateTotals();
    }

    IEnumerator DelayActive()
    {
        yield return new WaitForSeconds(0.3f);
        Best.SetActive(true);
    }
}
