/*
 * A ScriptableObject asset that lists shop items; an item's position in Stock is the index
 * ShopManager saves its status under.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopItemDescriptor : ScriptableObject 
{
    [System.Serializable]
    public struct Item
    {
        public string           Title;
        public Sprite           Icon;
        public List<int>        Cost;
        public ShopItem.Status  CurStatus;
        public ShopItem.Category Cat;
        public GameObject       PhysicalPrefab;            
    }

    public List<Item> Stock;
}
