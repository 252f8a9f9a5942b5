/*
 * Static helpers that create a random enemy ship at the account's current level, optionally
 * forcing its faction through the faction-taking EnemyShipData constructor.
 */
using UnityEngine;
using WelbeVel.Quests;

namespace MissionMap
{
    public class MissionMapShipData
    {
        public MissionMapShipData()
        {
        }

        public static EnemyShipData GenerateShip()
        {
            return new EnemyShipData( WelbeVel.Singleton<Account>.Instance.Level);
        }
        public static EnemyShipData GenerateShip(FactionType factionType)
        {
            return new EnemyShipData(WelbeVel.Singleton<Account>.Instance.Level, factionType);
        }
    }
}
