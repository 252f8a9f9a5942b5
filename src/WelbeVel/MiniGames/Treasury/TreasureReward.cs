/*
 * Pairs a chest's saved state with the reward items it holds; the parameterless constructor leaves
 * both null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Garage;

namespace WelbeVel.MiniGames.Treasury
{
    [System.Serializable]
    public class TreasureReward
    {
        public TreasureInfoSaveData TreasureInfo;
        public List<TreasureItem> Rewards;

        public TreasureReward()
        {
        }

        public TreasureReward(TreasureInfoSaveData treasureInfo, List<TreasureItem> rewards)
        {
            TreasureInfo = treasureInfo;
            Rewards = rewards;
        }
    }
}
