/*
 * Keeps reusable instances of each prefab in objectPrefabs, matched by name. Start creates a
 * buffer of inactive copies per prefab under this object. GetObjectForType hands a copy out under
 * the scene root and tracks it as in use, and PoolObject takes it back and hides it again. Index i
 * in pooledObjects and inUseObjects refers to objectPrefabs[i].
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A basic Pooler
/// </summary>
public class ObjectPool : MonoBehaviour
{
    public static ObjectPool Instance;
    public GameObject[] objectPrefabs;
    public List<GameObject>[] pooledObjects;
    public List<GameObject>[] inUseObjects;
    public int defaultBufferAmount = 3;
    /// <summary>
    /// Buffer sizes per prefab, by index; prefabs beyond its length use defaultBufferAmount.
    /// </summary>
    public int[] amountToBuffer;    

    protected GameObject containerObject;
    protected Transform SceneRoot;

    void Awake()
    {
        Instance = this;
    }
	// Use this for initialization
	void Start () 
    {
        containerObject = gameObject;  
        // Handed-out objects go under this object's grandparent, so the pool needs two ancestors.
        SceneRoot = containerObject.transform.parent.parent;

        pooledObjects = new List<GameObject>[objectPrefabs.Length];
        inUseObjects = new List<GameObject>[objectPrefabs.Length];
        for (int i = 0; i < objectPrefabs.Length; i++)
        {
            GameObject prefab = objectPrefabs[i];
            pooledObjects[i] = new List<GameObject>();
            inUseObjects[i] = new List<GameObject>();

            int bufferAmount;

            if (i < amountToBuffer.Length)
                bufferAmount = amountToBuffer[i];
            else
                bufferAmount = defaultBufferAmount;

            for (int n = 0; n < bufferAmount; n++)
            {
                GameObject newObj = Instantiate(prefab);
                // Renamed to the prefab name because lookups compare names and Instantiate adds a
                // clone suffix.
                newObj.name = prefab.name;
                PoolObject(newObj);
            }
        }
	}

    /// <summary>
    /// Get an object with the name objectType
    /// </summary>
    public GameObject GetObjectForType(string objectType, bool onlyPooled)
    {
        for (int i = 0; i < objectPrefabs.Length; i++)
        {
            GameObject prefab = objectPrefabs[i];
            if (prefab.name == objectType)
            {
                // When a pooled copy is free, the oldest one is taken first.
                if (pooledObjects[i].Count > 0)
                {
                    GameObject pooledObject = pooledObjects[i][0];
                    pooledObjects[i].RemoveAt(0);
					
					pooledObject.transform.SetParent(SceneRoot);
                    pooledObject.SetActive(true);
                    inUseObjects[i].Add(pooledObject);
                    return pooledObject;
                }
                else if(!onlyPooled)
                {
                    // Instances made here are not tracked in inUseObjects and are not parented
                    // under SceneRoot.
                    GameObject newObj = Instantiate(objectPrefabs[i]);                    
                    newObj.name = objectPrefabs[i].name;
                    return newObj;
                }
                else
                {
                    // With onlyPooled set and no copy free, the oldest in-use copy is reactivated
                    // and moved to the back of the list, so copies are recycled in turn.
                    GameObject reuseObj = inUseObjects[i][0];
                    inUseObjects[i].RemoveAt(0);

                    reuseObj.transform.SetParent(SceneRoot);
                    reuseObj.SetActive(true);

                    inUseObjects[i].Add(reuseObj);
                    return reuseObj;
                }
            }
        }
        // A name that matches no prefab gives null.
        return null;
    }

    /// <summary>
    /// Pool the object for future use
    /// </summary>
    public void PoolObject(GameObject obj)
    {
        // An object whose name matches no prefab is left as it is.
        for (int i = 0; i < objectPrefabs.Length; i++)
        {
            if (objectPrefabs[i].name == obj.name)
            {
                obj.SetActive(false);
                obj.transform.SetParent(containerObject.transform);
                pooledObjects[i].Add(obj);
                inUseObjects[i].Remove(obj);
                return;
            }
        }
    }
}
