/*
 * On Awake, sets itself as the static instance, classifies the local clock hour as day or night,
 * and tints every listed material white by day or with DynamicNightColor by night.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DayNightManager : MonoBehaviour
{
    public enum TimeOfDay { Day, Night };
    public static DayNightManager Instance;
    public TimeOfDay mTimeOfDay;
    public List<Material> MaterialsToSwap;

    public Color DynamicNightColor;

    void Awake()
    {
            Instance = this;
            // Must run before the loop, which reads mTimeOfDay.
            SetTime();

        for (int i = 0; i < MaterialsToSwap.Count; i++)
        {
            if(mTimeOfDay == DayNightManager.TimeOfDay.Day)
            {
                MaterialsToSwap[i].SetColor("_Color", Color.white);
            }
            else
            {
                MaterialsToSwap[i].SetColor("_Color", DynamicNightColor);
            }
        }
    }

    void SetTime()
    {
        DateTime time = DateTime.Now;                 // Use this when you want to go off the pc clock
        float hour = time.Hour;
        
        mTimeOfDay = TimeOfDay.Night;
        // Only whole hours 7 through 20 count as Day; for example, 6:59 gives hour 6, and 21:00
        // gives hour 21, so both are Night.
        if (hour > 6 && hour < 21)
        {
            mTimeOfDay = TimeOfDay.Day;
        }
        Debug.Log(hour);
    }

    public TimeOfDay GetTimeOfDay()
    {
        return mTimeOfDay;
    }
}
