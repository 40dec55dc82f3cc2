/*
 * Streams an endless run of level sections along the x axis ahead of the player. A pool of
 * sections is built first, one per frame. Each section is a random prefab's main tile plus its
 * follow-on tiles, laid end to end and statically batched. Only after the pool is complete does
 * StartNewSession start the MainUpdate loop. Each frame that loop places random pooled sections
 * back to back after FirstSection until the active cap is reached. After that, it returns the
 * oldest active section to the pool once the player passes that section's start plus half the
 * total active length.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GeometryBuilder : MonoBehaviour
{
    /// <summary>
    /// Serves both as the inspector template (Geom, GeomSet, TileLength) and as the runtime
    /// instance that Create builds from it; SectionLength is only filled in on instances.
    /// </summary>
    [System.Serializable]
    public class SectionObject
    {
        public GameObject Geom;
        public List<GameObject> GeomSet;
        public float TileLength = 20;

        private GameObject mRootParent;
        private float mSectionLength = 0;
        public float SectionLength
        {
            get { return mSectionLength; }
        }

        /// <summary>
        /// Lays tiles along +x, TileLength apart. With TileLength 20 and two GeomSet entries, Geom
        /// sits at 0, the set tiles sit at 20 and 40, and SectionLength is 60.
        /// </summary>
        public static SectionObject Create(SectionObject s)
        {
            SectionObject so = new SectionObject();
            Vector3 pos = Vector3.zero;

            so.mRootParent = new GameObject();

            //Geom
            so.Geom = GameObject.Instantiate(s.Geom);
            so.Geom.transform.position = pos;
            so.Geom.transform.parent = so.mRootParent.transform;
            so.mSectionLength += s.TileLength;

            //GeomSet
            if (s.GeomSet != null)
            {
                so.GeomSet = new List<GameObject>();
                pos.x += s.TileLength;
                for (int i = 0; i < s.GeomSet.Count; i++)
                {
                    so.GeomSet.Add(GameObject.Instantiate(s.GeomSet[i]));
                    so.mSectionLength += s.TileLength;
                    so.GeomSet[i].transform.position = pos;
                    pos.x += s.TileLength;
                    so.GeomSet[i].transform.parent = so.mRootParent.transform;
                }
            }

            // Combine runs while the tiles sit under the root at the origin; later placement moves
            // only the root transform.
            StaticBatchingUtility.Combine(so.mRootParent);

            // Parks the new section at the end of its own tiles, hidden; CreateNewSectionFromPool
            // sets its real position when it is drawn.
            so.SetPos(pos);
            so.SetActive(false);
            return so;
        }

        public void SetActive(bool on)
        {
            mRootParent.SetActive(on);
        }

        public void SetParent(Transform parent)
        {
            mRootParent.transform.parent = parent;
        }

        public void SetName(string name)
        {
            mRootParent.name = name;
        }

        public Vector3 GetPos()
        {
            return mRootParent.transform.position;
        }

        public void SetPos(Vector3 pos)
        {
            mRootParent.transform.position = pos;
        }

        public Vector3 GetRot()
        {
            return mRootParent.transform.eulerAngles;
        }

        public void SetRot(Vector3 rot)
        {
            mRootParent.transform.eulerAngles = rot;
        }
    } 

    public List<SectionObject> SectionPrefabs;

    /// <summary>
    /// CreateNewSectionFromPool indexes the pool without checking it is empty, so the pool size
    /// must be at least mMaxActiveSections.
    /// </summary>
    public int mSectionPoolSize = 10;
    public int mMaxActiveSections = 8;
    private List<SectionObject> mPoolSections = new List<SectionObject>();
    /// <summary>
    /// Ordered oldest first: new sections are appended, and recycling always takes index 0.
    /// </summary>
    private List<SectionObject> mActiveSections = new List<SectionObject>();

    public Transform FirstSection;
    public float ParallexAmt;

    private Player mPlayer;
    private WaitForEndOfFrame mWait = new WaitForEndOfFrame();
    private Coroutine mMainLoop;
    private float mCurrentDist;
    /// <summary>
    /// X offset from FirstSection where the next section starts; each placed section advances it by
    /// its length.
    /// </summary>
    private float mNextSegmentPoint = 20;
    private float mCurrentSpawnedTilesLength = 0;
    private int mSegmentsServed = 0;

    // Use this for initialization
    void Start()
    {
        if (mPlayer == null)
            mPlayer = Player.Instance;

        StartCoroutine(Setup());
    }

    IEnumerator Setup()
    {
        StartCoroutine(BuildSessionSectionPool());
        yield return null;
    }

    SectionObject CreateInstanceFromPrefab()
    {
        // Random.Range with int bounds excludes the upper bound, so every prefab index can be
        // chosen.
        int k = UnityEngine.Random.Range(0, SectionPrefabs.Count);
        SectionObject so = SectionObject.Create(SectionPrefabs[k]);
        return so;
    }

    IEnumerator BuildSessionSectionPool()
    {
        int sectionsPerEnvironment = mSectionPoolSize;
        for (int i = 0; i < sectionsPerEnvironment; i++)
        {
            SectionObject go = CreateInstanceFromPrefab();
            go.SetName("Pooled");
            go.SetParent(transform);
            mPoolSections.Add(go);
            yield return new WaitForEndOfFrame();
        }

        //only do this after the intial loop is build 
        StartNewSession();
        yield return null;
    }

    IEnumerator MainUpdate()
    {
        while (true)
        {
            mCurrentDist = mPlayer.Position().x;

            // Fills up to the cap at one section per frame before any recycling happens.
            if (mActiveSections.Count < mMaxActiveSections)
            {
                CreateNewSectionFromPool();
            }
            else
            {
                // With 8 active sections of length 60 (480 total) and the oldest starting at
                // x=100, recycling happens once the player reaches x=340.
                float nextNewSectionHeight = GetLowestActiveSection().GetPos().x + mCurrentSpawnedTilesLength*0.5f;
                if (mCurrentDist >= nextNewSectionHeight)
                {
                    SectionObject o = GetLowestActiveSection();
                    ReturnSectionToPool(o);
                }
            }
            yield return mWait;
        }
    }

    SectionObject GetLowestActiveSection()
    {
		return mActiveSections[0];
    }

    void AddToActivePool(SectionObject o)
    {
        o.SetName(mActiveSections.Count.ToString());
        mCurrentSpawnedTilesLength += o.SectionLength;
        mActiveSections.Add(o);
    }

    void RemoveFromActivePool(SectionObject o)
    {
        o.SetName("Pooled");
        mCurrentSpawnedTilesLength -= o.SectionLength;
        mActiveSections.Remove(o);
    }

    void CreateNewSectionFromPool()
    {
        SectionObject newSection = null;

        // Draws a random pooled section rather than the one returned longest ago.
        newSection = mPoolSections[UnityEngine.Random.Range(0, mPoolSections.Count)];

        Vector3 pos = FirstSection.position;
        pos.x += mNextSegmentPoint;

        newSection.SetPos(pos);

        newSection.SetParent(transform);
        newSection.SetActive(true);
        AddToActivePool(newSection);
        mPoolSections.Remove(newSection);

        // Advancing by this section's length makes the next one start exactly where this one ends.
        mNextSegmentPoint += newSection.SectionLength;
        mSegmentsServed++;
    }

    void ReturnSectionToPool(SectionObject o)
    {
        RemoveFromActivePool(o);

        mPoolSections.Add(o);
        // Detached from the builder, parked at x=100 and hidden until it is drawn again.
        o.SetParent(null);
        o.SetPos(new Vector3(100, 0, 0));
        o.SetActive(false);
    }

    public void StartNewSession()
    {
        //return the active sections to the pool
        while (mActiveSections.Count > 0)
            ReturnSectionToPool(mActiveSections[0]);

        //reset variables
        if (mMainLoop != null) StopCoroutine(mMainLoop);
        // All active sections have already been returned and any old loop stopped, so only one
        // MainUpdate runs. The first section then starts one TileLength of SectionPrefabs[0] past
        // FirstSection, which is 20 with the default value.
        mNextSegmentPoint = SectionPrefabs[0].TileLength;
        mCurrentDist = 0;
        mSegmentsServed = 0;
        mCurrentSpawnedTilesLength = 0;

        mMainLoop = StartCoroutine(MainUpdate());
    }
}
