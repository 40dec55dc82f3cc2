/*
 * Shows "+" followed by MarsAdManager's ad value in this text each time it is enabled.
 */
using UnityEngine;
using TMPro;

public class AdValueSetter : MonoBehaviour 
{
    private TextMeshProUGUI Text;

	void Awake()
	{
        Text = GetComponent<TextMeshProUGUI>(); 
	}

	void OnEnable()
	{
        Text.text = "+" + MarsAdManager.Instance.AdValue();

	}
}
