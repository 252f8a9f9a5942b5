/*
 * Defines an asset, created from the ItemData menu entry, that holds a list of item definitions
 * editable in the Inspector. Each Item pairs flags for the stats it affects with the matching
 * boost amounts, and adds a name, description, tier, type, icon and ID.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "Data", menuName = "ItemData", order = 1)]
[System.Serializable]
public class ItemObject : ScriptableObject
{
    public List<Item> items = new List<Item>();
    [System.Serializable]
    public class Item
    {
        public bool hull;
        public bool damage;
        public bool speed;
        public bool crew;
        public bool cargo;
        [Space(10)]
        public string itemName;
        public string description;
        public int hullBoost;
        public int damageBoost;
        public int speedBoost;
        public int crewBoost;
        public int cargoBoost;
        [Space(5)]
        public int tier;
        public Items itemType;
        public UnityEngine.UI.Image icon;
        public int ID;
    }
}
