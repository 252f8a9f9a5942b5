/*
 * Abstract base asset for shop modifiers that carry an id, shop metadata, an optional treasure
 * requirement and a set of boost values per upgrade slot. Boosts are looked up by UpgradeSlotType,
 * and their mean drives the rank.
 */
using System;
using UnityEngine;
using WelbeVel;

public abstract class StatsModifiere : ScriptableObject
{
    [Header("StatsModifiere")]
    public string ID;
    
    [Space] public string Name;
    [TextArea]
    public string Description;
    public Sprite Icon;
    public int ShopLvlRequired;
    public bool TreasureRequirement;
    public TreasureID TreasureID;

    [Space][Range(0, 3)]
    public float Price;

    [Header("Stats")]
    public Boost[] Boost;

    /// <summary>
    /// Average boost times 20, rounded: boosts of 0.1 and 0.2 average 0.15, giving rank 3.
    /// </summary>
    public int Rank
    {
        get { return Mathf.RoundToInt(GetAverageBoosts() * 20); }
    }
    public bool Locked = true;

    public Boost GetBoost(UpgradeSlotType type)
    {
        Boost boost = Array.Find(Boost, a => a.Type == type);
        if (boost == null)
        {
            Debug.Log("<color=yellow>Error:</color> type:" + type + "is not set in " + name);
            boost = new Boost();
            boost.Type = type;
            return boost;
        }
        return boost;
    }

    /// <summary>
    /// Unlike GetBoost, a missing type returns 1 without logging.
    /// </summary>
    public float GetBoostValue(UpgradeSlotType type)
    {
        Boost boost = Array.Find(Boost, a => a.Type == type);
        if (boost != null)
        {
            return boost.Value;
        }
        return 1;
    }


    public float GetAverageBoosts()
    {
        float height = 0;
        int hullshapesCount = Boost.Length;
        for (int i = 0; i < hullshapesCount; i++)
        {
            var shape = Boost[i];
            height += shape.Value;
        }

        return height / hullshapesCount;
    }

}
