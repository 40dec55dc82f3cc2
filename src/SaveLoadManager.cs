/*
 * Keeps one in-memory record holding stats, shop goods, leaderboard rank and the tutorial flag. It
 * is loaded from data.dat in the persistent data path on Awake and written back with
 * BinaryFormatter. Each Save method changes one field and rewrites the whole file, while each Load
 * method only reads the in-memory copy. Instance is set in Awake, so other components can reach
 * the record only after this component's Awake has run.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class SaveLoadManager : MonoBehaviour
{
    public static SaveLoadManager Instance;

    public bool ResetSaveData = false;

    private string mSaveFileName;

    [Serializable]
    class SaveData
    {
        /// <summary>
        /// These are stored as object, so whatever callers pass in must itself be serializable for
        /// Save to succeed.
        /// </summary>
        public object Stats;
        public object ShopGoods;

        public int LeaderboardRank;

        public bool ShownTutorial;
    }
    private SaveData mSaveData = new SaveData();

    void Awake()
    {
        Instance = this;
        mSaveFileName = Application.persistentDataPath + "/data.dat";
        Load();
    }

    private void Save()
    {
        //NOTE: you need to be able to write to persistent data at runtime 
        BinaryFormatter bf = new BinaryFormatter();
        // FileMode.Create truncates any existing file, so every save replaces the whole previous
        // record.
        FileStream file = File.Open(mSaveFileName, FileMode.Create);
        bf.Serialize(file, mSaveData);
        file.Close();
    }

    private void Load()
    {
        // The literal path matches mSaveFileName; with no file, the default SaveData created at
        // construction stays in place.
        if (File.Exists(Application.persistentDataPath + "/data.dat"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(mSaveFileName, FileMode.Open);
            try
            {
                mSaveData = (SaveData)bf.Deserialize(file);
            }
            catch (System.Runtime.Serialization.SerializationException)
            {
                // A corrupt or incompatible save is passed over, and the next save replaces it.
            }
            finally
            {
                file.Close();
            }
        }
    }

    public void SaveStats(object stats)
    {
        mSaveData.Stats = stats;
        Save();
    }

    public object LoadStats()
    {
        return mSaveData.Stats;
    }

    public void SaveShopStatus(object shop)
    {
        mSaveData.ShopGoods = shop;
        Save();
    }

    public object LoadShopStatus()
    {
        return mSaveData.ShopGoods;
    }

    public void SaveLeaderboardRank(int i)
    {
        mSaveData.LeaderboardRank = i;
        Save();
    }

    public int LoadLeaderboardRank()
    {
        return mSaveData.LeaderboardRank;
    }

    public void SaveTutorialShown()
    {
        mSaveData.ShownTutorial = true;
        Save();
    }

    public bool LoadTutorialShown()
    {
        return mSaveData.ShownTutorial;
    }
}
