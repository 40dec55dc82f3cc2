/*
 * Merges the static meshes under this object into static batches when it wakes.
 */
using UnityEngine;

public class StaticBatchGeom : MonoBehaviour 
{
    void Awake() 
    {
        StaticBatchingUtility.Combine(gameObject);    
    }
}
