/*
 * Holds two Inspector-assigned object references; it has no behaviour.
 */
using UnityEngine;

public class LevelSegmentData : MonoBehaviour 
{
    public GameObject StaticMeshes;
    public GameObject DynamicMeshes;
}
