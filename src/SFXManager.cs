/*
 * Plays clips from inspector-defined banks by taking an SFX_Emitter object from ObjectPool and
 * passing its SpotEffect the clip, volume, pitch and target object. FXType values index the banks
 * directly, so bank order must follow the enum order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SFXManager : MonoBehaviour
{
    [Serializable]
    public struct FXBank
    {
        public List<AudioClip> Clips;
    }

    public static SFXManager Instance;
    public List<FXBank> SFXBanks;

    void Awake()
    {
        Instance = this;
    }

    public void Play(int bank, int id, float v, float p, GameObject obj)
    {
        GameObject o = ObjectPool.Instance.GetObjectForType("SFX_Emitter", false);
        SpotEffect s = o.GetComponent<SpotEffect>();
        s.PlaySFX(SFXBanks[bank].Clips[id], false, v, p, obj);
    }

    public void Play(FXType f, float vol, GameObject obj)
    {
        // Picks a random clip from the bank and a random pitch between 0.9 and 1.1.
        Play((int)f, UnityEngine.Random.Range(0, SFXBanks[(int)f].Clips.Count), vol, UnityEngine.Random.Range(0.9f, 1.1f), obj);
    }

    public void Play(FXType f, float vol, float p, GameObject obj)
    {
        Play((int)f, UnityEngine.Random.Range(0, SFXBanks[(int)f].Clips.Count), vol, p, obj);
    }

    public void ButtonClick()
    {
        Play((int)FXType.GUI_BUTTON, 0, 1, 1, Camera.main.gameObject);
    }
}
