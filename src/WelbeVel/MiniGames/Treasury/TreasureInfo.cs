/*
 * Serializable pair of a treasure chest name and how many to grant.
 */
using System;
using UnityEngine;

namespace WelbeVel.MiniGames.Treasury
{
    [Serializable]
    public class TreasureInfo
    {
        [TreasureChestIdAttribute]
        public string Name;
        public int Amount;
    }
}
