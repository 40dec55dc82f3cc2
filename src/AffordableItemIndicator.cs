/*
 * Shows its Indicator object only while ShopManager reports some item affordable, rechecking on
 * enable and whenever RefreshState is called.
 */
using UnityEngine;

public class AffordableItemIndicator : MonoBehaviour 
{
    public GameObject           Indicator;

    void OnEnable()
    {
        RefreshState();
    }

    public void RefreshState()
    {
        if (ShopManager.Instance.CanAffordAnything())
        {
            Indicator.SetActive(true);
        }
        else
        {
            Indicator.SetActive(false);
        }
    }
}
