/*
 * Keeps a fixed pool of scenery copies built from PrefabDescriptors and moves them around the
 * player's x position about once a second. Awake builds the pool and then runs Reset, which uses
 * counts from UpgradeManager to decide how many copies of each prefab take part. A coroutine
 * started in OnEnable reads the player position and asks each taking-part DynamicDescriptor to
 * update. The descriptor asks its SpawnState whether its item may be moved, then rolls against
 * Rarity to either place the item near the player or hide it. OnDisable stops the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DynamicsManager : MonoBehaviour
{
    public static DynamicsManager Instance;
    public List<DynamicDescriptor> PrefabDescriptors;

    private List<DynamicDescriptor> mDynamicsPool = new List<DynamicDescriptor>();
    private Dictionary<string, int> mActiveAmounts = new Dictionary<string, int>();
    private Player mPlayer;
    private Vector3 mSpawnTracker = new Vector3();
    private WaitForSeconds mSpawnTimeStep;
    private float mPlayerXPos;
    /// <summary>
    /// Lower bound of the distance an item is pushed to either side of the spawn x when its first
    /// position would be on screen; the upper bound is 16.8.
    /// </summary>
    private const float mSpawnOffset = 12.0f;

    /// <summary>
    /// Per-item placement state: whether the item has been placed, whether it has been seen since,
    /// whether it is on screen now, and how far the player is from it.
    /// </summary>
    public class SpawnState
    {
        private bool mActive;
        private bool mBeenOnScreen;
        private bool mOnScreen;
        private float mPlayerRelativeDistance;

        public SpawnState()
        {
        }

        /// <summary>
        /// An item that is placed and either never seen or on screen now is available only when it
        /// is off screen and its x is more than 8.4 below the player's or more than 6 above it; for
        /// example, a player 10 units past an unseen item frees it. An unplaced item, or one that
        /// was seen and has since left the screen, is always available.
        /// </summary>
        public bool AvailableForSpawn()
        {
            bool state;
            if (mActive && (!mBeenOnScreen || mOnScreen) )
            {
                state = !mOnScreen && mPlayerRelativeDistance > 8.4f
                        || !mOnScreen && mPlayerRelativeDistance < -6.0f;
            }
            else
            {
                state = true;
            }

            return state;
        }

        public void Spawn(DynamicDescriptor s, float x)
        {
            Vector3 pos = s.transform.position;
            // Random.Range with int arguments excludes its maximum, so the offset is a whole
            // number from -6 to 5.
            pos.x = x + Random.Range(-6, 6);

            // check spawn is offscren and is not spawning infront of player
            Vector3 viewPos = Camera.main.WorldToScreenPoint(pos);
            // If that point lands within a few pixels of the screen (50 below it), the item is
            // moved 12 to 16.8 units to a random side of x so it does not appear in view.
            if (viewPos.x >= -5 
                && viewPos.x <= Screen.width + 5
                && viewPos.y >= -50
                && viewPos.y <= Screen.height + 5)
            {
                if (Random.value < 0.5f)
                {
                    pos.x = x - Random.Range(DynamicsManager.mSpawnOffset, 16.8f);
                }
                else
                {
                    pos.x = x + Random.Range(DynamicsManager.mSpawnOffset, 16.8f);
                }
            }

            // Turning the item off and on again re-runs OnDisable and OnEnable on its components,
            // so each spawn restarts them; clearing the seen flags then makes AvailableForSpawn
            // hold the item until it leaves range.
            s.Item.SetActive(false);
            s.Item.SetActive(true);
            mActive = true;
            mBeenOnScreen = false;
            mOnScreen = false;

            // Only x changes; y and z keep the item's current height and depth.
            s.Item.transform.position = pos;
        }

        /// <summary>
        /// Runs before AvailableForSpawn on each tick and skips items that were never placed. A
        /// positive distance means the player's x is greater than the item's.
        /// </summary>
        public void UpdateSpawnStatus(DynamicDescriptor s, float playerXPos)
        {
            if (!mActive)
            {
                return;
            }

            mPlayerRelativeDistance = playerXPos - s.transform.position.x;

            mOnScreen = s.IsVisible();
            if (mOnScreen)
            {
                mBeenOnScreen = true;
            }
        }
    }

    /// <summary>
    /// Serialized so that PrefabDescriptors can be set in the inspector. At runtime the same type
    /// also wraps each pooled copy, with Rarity used as the chance per check that a free copy is
    /// placed.
    /// </summary>
    [System.Serializable]
    public class DynamicDescriptor
    {
        public GameObject Item;
        public float Rarity;
        public int CurActive;
        public float HeightOffGround;

        private SpawnState mSpawnState;
        /// <summary>
        /// Whether this copy takes part in spawn checks; set by Reset through SetActive.
        /// </summary>
        private bool mActive;
        private SkinnedMeshRenderer mRenderer;
        private Transform mTransform;

        public DynamicDescriptor(GameObject o, float r)
        {
            Item = o;
            Rarity = r;
            CacheInfo();
            mSpawnState = new SpawnState();

            // New copies start hidden until their first spawn.
            Item.SetActive(false);
        }

        private void CacheInfo()
        {
            mRenderer = Item.GetComponentInChildren<SkinnedMeshRenderer>();
            if (mRenderer == null)
            {
                Debug.LogError(Item.name + " uanble to find skinned mesh renderer");
            }

            mTransform = Item.transform;
        }

        /// <summary>
        /// Visible when any camera draws the renderer, or when a point 1 unit right of and 4.5
        /// units above the item's origin lies strictly inside the main camera's viewport. Relies on
        /// CacheInfo having found a SkinnedMeshRenderer.
        /// </summary>
        public bool IsVisible()
        {
            bool visible;

            Vector3 viewportPos = Camera.main.WorldToViewportPoint(Item.transform.position
                + new Vector3(1.0f, 4.5f, 0.0f));
            visible = mRenderer.isVisible
                        ||
                        (viewportPos.x > 0 && viewportPos.x < 1 && viewportPos.y > 0 && viewportPos.y < 1);

            return visible;
        }

        /// <summary>
        /// The seen state is refreshed first so the check uses this tick's positions. When the item
        /// is available, a roll at or under Rarity places it near spawnX; otherwise the item is
        /// hidden. For example, Rarity 0.3 gives a 30% chance on each check.
        /// </summary>
        public void Update(float px, float spawnX)
        {
            mSpawnState.UpdateSpawnStatus(this, px);

            float rand = Random.Range(0f, 1f);

            if (mSpawnState.AvailableForSpawn())
            {
                if (rand <= Rarity)
                {
                    mSpawnState.Spawn(this, spawnX);
                }
                else
                {
                    Item.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Always hides the item. Passing true only lets later spawn checks place it.
        /// </summary>
        public void SetActive(bool on)
        {
            Item.SetActive(false);
            mActive = on;
        }

        public bool Active()
        {
            return mActive;
        }

        public Transform transform
        {
            get
            {
                return mTransform;
            }
        }
    }

    void Awake()
    {
        Instance = this;
        // Later updates change only x of the tracker, so y and z stay at the manager's position.
        mSpawnTracker = transform.position;

        // Takes whatever Player.Instance holds at this point; the coroutine later calls Position
        // on it.
        mPlayer = Player.Instance;
        BuildDynamicsPool();
        Reset();
    }

    void OnEnable()
    {
        // One cached wait object is reused, so spawn checks run about once a second.
        mSpawnTimeStep = new WaitForSeconds(1.0f);
        StartCoroutine(SpawnChecks());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Makes 3, 5 or 6 copies per descriptor depending on its Rarity and parents them under this
    /// manager. Each copy is placed at the manager's position raised by HeightOffGround, plus a
    /// random -1 to 1 when that offset is nonzero.
    /// </summary>
    private void BuildDynamicsPool()
    {
        float height = 0.0f;
        int cur = 0;
        int max = 0;
        Vector3 pos;
        GameObject item;

        for (int i = 0; i < PrefabDescriptors.Count; ++i)
        {
            max = GetAmountForRarity(PrefabDescriptors[i].Rarity, ref cur);
            while (max > 0)
            {
                // randomise height offset 
                if (PrefabDescriptors[i].HeightOffGround != 0.0f)
                {
                    height = Random.Range(-1.0f, 1.0f);
                }
                else
                {
                    height = 0.0f;
                }

                item = Instantiate(PrefabDescriptors[i].Item);
                pos = transform.position;
                pos.y += PrefabDescriptors[i].HeightOffGround + height;

                item.transform.position = pos;
                item.transform.parent = transform;
                item.transform.localEulerAngles = Vector3.zero;

                mDynamicsPool.Add(new DynamicDescriptor(item, PrefabDescriptors[i].Rarity));

                --max;
            }
        }
    }

    /// <summary>
    /// Returns how many copies to pool for a rarity and sets activeAmount to how many should take
    /// part; activeAmount starts at 1 before UpgradeManager may change it. For example, rarity 0.3
    /// pools 5 copies and uses the medium amount.
    /// </summary>
    private int GetAmountForRarity(float rarity, ref int activeAmount)
    {
        activeAmount = 1;

        if (rarity <= 0.2f)
        {
            UpgradeManager.Instance.GetRareDinoAmount(ref activeAmount);
            return 3;
        }
        else if (rarity <= 0.5f)
        {
            UpgradeManager.Instance.GetMedDinoAmount(ref activeAmount);
            return 5;
        }
        else if (rarity <= 0.8f)
        {
            UpgradeManager.Instance.GetMedDinoAmount(ref activeAmount);
            return 5;
        }

        UpgradeManager.Instance.GetSmallDinoAmount(ref activeAmount);
        return 6;
    }

    private void PosUpdate()
    {
        mPlayerXPos = mPlayer.Position().x;
        UpdateSpawnTrackerPos();
    }

    private IEnumerator SpawnChecks()
    {
        while (true)
        {
            PosUpdate();
            UpdateSpawning();
            yield return mSpawnTimeStep;
        }
    }

    private void UpdateSpawnTrackerPos()
    {
        mSpawnTracker.x = mPlayerXPos;
    }

    /// <summary>
    /// Copies that Reset turned off are skipped, so they never move.
    /// </summary>
    private void UpdateSpawning()
    {
        for (int i = 0; i < mDynamicsPool.Count; ++i)
        {
            if (mDynamicsPool[i].Active())
            {
                mDynamicsPool[i].Update(mPlayerXPos, mSpawnTracker.x);
            }
        }
    }

    /// <summary>
    /// Called from Awake and again when a level restarts. Copies are grouped by instance name,
    /// which is the same for every copy of one prefab.
    /// </summary>
    public void Reset()
    {
        int cur = 0;
        string name = "";
        Dictionary<string, int> amounts = new Dictionary<string, int>();

        //active based on upgrade and index
        for (int i = 0; i < mDynamicsPool.Count; ++i)
        {
            // Only the active amount is used here; the returned pool size is ignored.
            GetAmountForRarity(mDynamicsPool[i].Rarity, ref cur);

            name = mDynamicsPool[i].Item.name;
            if (!mActiveAmounts.ContainsKey(name))
            {
                mActiveAmounts.Add(name, cur);
            }   
            else
            {
                mActiveAmounts[name] = cur;
            }
        }

        // chose active amount (must be at least one)
        for (int i = 0; i < mDynamicsPool.Count; ++i)
        {
            name = mDynamicsPool[i].Item.name;
            // Each copy is first marked as taking part. The first copy of a name with a quota
            // above zero is counted, and later copies stay in until the count reaches the quota;
            // for example, a quota of 2 over 5 copies leaves two taking part.
            mDynamicsPool[i].SetActive(true);
            if (mActiveAmounts[name] > 0 && !amounts.ContainsKey(name))
            {
                amounts.Add(name, 1);
            }
            else if (mActiveAmounts[name] == 0 || amounts[name] >= mActiveAmounts[name])
            {
                // A zero quota matches the first test of this branch, so amounts[name] is never
                // read for a name that was never added.
                mDynamicsPool[i].SetActive(false);
            }
            else
            {
                ++amounts[name];
            }
        }
    }
}
