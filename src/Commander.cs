/*
 * Holds per-commander asset data: display info, price, shop level and an array of typed boosts. It
 * can look up a boost by slot type, and it derives a rank from the mean boost value.
 */
using UnityEngine;

[System.Serializable]
public class Boost
{
    public UpgradeSlotType Type;
    [Range(0, 3)] public float Value = 1;
}

[System.Serializable]
[CreateAssetMenu(fileName = "Commander", menuName = "Warships/Commander", order = 1)]
public class CommanderDataObject : ScriptableObject {

    [Header("Info")]
    public string Name;

    [TextArea]
    public string Description;
    public Sprite Avatar;
    public Sprite AvatarBW;
    public int ShopLvlRequired;

    [Space, Range(0, 1)]
    public float Price = 0;

    [Header("Stats")]
    public Boost[] Boost;
    
    public bool Locked = true;
    /// <summary>
    /// Rank is the mean boost value scaled by 20 and rounded, so a mean of 1.5 gives 30.
    /// </summary>
    public int Rank { get { return Mathf.RoundToInt(GetAverageBoosts() * 20); } }

    public Boost GetBoost(UpgradeSlotType type)
    {
        // Array.Find returns the first entry whose type matches, so any duplicates after it are
        // ignored.
        var find = System.Array.Find(Boost, a => a.Type == type);
        if(find == null)
        {
            Debug.Log("<color=yellow>Error:</color> type:" + type.ToString() + "is not set in " + name);

            // A missing type gets a new Boost carrying its default Value of 1. The new Boost is
            // not added to the array.
            find = new Boost();
            find.Type = type;
            return find;
        }
        return find;
    }

    public float GetAverageBoosts()
    {
        float ab = 0;
        int bLength = Boost.Length;
        for (int i = 0; i < bLength; ++i)
        {
            var curB = Boost[i];
            ab += curB.Value;
        }
        return ab/bLength;
    }
}
