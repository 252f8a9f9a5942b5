/*
 * Holds a serialized TreasurySlotItem prefab reference set in the Inspector.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.MiniGames.Treasury;
using WelbeVel.UI;
using WelbeVel.Utility;

public class TreasureChestList : MonoBehaviour
{
    

    [SerializeField]
    private TreasurySlotItem _treasureChestPrefab;

    
    void Awake()
    {
    }

}
