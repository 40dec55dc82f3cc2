/*
 * Stores localisation pairs as a serialized list of uppercased keys with values. Prepare copies
 * them into a dictionary that Get reads, so Prepare must run before Get. A missing key returns
 * "MISSING: " plus the key, and duplicate keys make Dictionary.Add throw.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LanguageData : ScriptableObject 
{
    /// <summary>
    /// Built at runtime by Prepare, since Unity does not serialize dictionaries.
    /// </summary>
    private Dictionary<string, string> mDic;

    [System.Serializable]
    public class Entry
    {
        public string Key;
        public string Value;
    };

    [SerializeField]
    private List<Entry> mEntries;

    public void Add(string key, string val)
    {
        Entry e = new Entry();
        e.Key = key.ToUpper();
        e.Value = val;

        if (mEntries == null)
            mEntries = new List<Entry>();

        mEntries.Add(e);
    }

    public string Get(string key)
    {
        string res = "MISSING: " + key;
        
        // The lookup is case-sensitive, so callers pass keys already uppercased, as
        // LanguageManager.Get does.
        if (mDic.ContainsKey(key))
            res = mDic[key];

        return res;
    }

    public void Prepare()
    {
        if (mEntries != null)
        {
            mDic = new Dictionary<string, string>();
            for (int i = 0; i < mEntries.Count; ++i)
            {
                mDic.Add(mEntries[i].Key, mEntries[i].Value);
            }
        }
    }

}
