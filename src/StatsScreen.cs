/*
 * On each enable, rebuilds two columns with one line per stat below Max: Items gets the stat names
 * and Values their totals padded to four digits (37 shows as 0037), so the lines pair up.
 */
using UnityEngine;
using TMPro;

public class StatsScreen : MonoBehaviour 
{

    public TextMeshProUGUI Items;
    public TextMeshProUGUI Values;

	void Awake () 
    {
        
	}

    void OnEnable()
    {
        UpdateText();    
    }

    void UpdateText()
    {
        
        Items.text = string.Empty;
        for(int i = 0; i < (int)StatsManager.StatType.Max; i++)
        {
            Items.text += ((StatsManager.StatType)i).ToString();
            Items.text += '\n';
        }

        Values.text = string.Empty;
        for(int i = 0; i < (int)StatsManager.StatType.Max; i++)
        {
            
            Values.text += StatsManager.Instance.FromTotalsArray((StatsManager.StatType)i).ToString("0000");
            Values.text += '\n';
        }

    }
}
