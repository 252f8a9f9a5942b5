/*
 * Sets up a settlement battle. It reads the settlement's faction and difficulty, places the player
 * at a random node of the player network, and spawns enemy ships, some with escorts, at distinct
 * random nodes of the enemy network. Start runs the whole setup once. It relies on SpawnEnemy and
 * SpawnAdds, which create ships from one prefab cached in Awake and derive their level, damage,
 * health, sail integrity and speed from the account level and dynamic difficulty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WelbeVel;
using WelbeVel.Hub;
using WelbeVel.Quests;
using Random = System.Random;

public class SettlementMission : MonoBehaviour
{
    private const string PLAYER_NETWORK_TAG = "PlayerNodeNetwork";
    private const string ENEMY_NETWORK_TAG = "EnemyNodeNetwork";

    public Transform PlayerSpawner;

    private GameObject spawnPrefab;

    private MissionMap.EnemyShipData[] enemyShipData;
    private FactionType faction;

    private Difficulty difficulty;
    private const int EASY_SHIP_COUNT = 1;
    private const int NORMAL_SHIP_COUNT = 2;
    private const int HARD_SHIP_COUNT = 3;

    #region Awake
    protected void Awake()
    {
        spawnPrefab = Singleton<Database>.Instance.GetEnemy("Wanderer").Prefab;
    }
    #endregion

    private void Start()
    {
        var settlement = Singleton<Database>.Instance.GetSettlement(PlayerData.SettlementID);
        // Without a matching settlement, faction and difficulty keep their default enum values.
        var settlementData = settlement != null ? settlement.GetAddon<SettlementAddon>() : null;

        if(settlement != null)
        {
            faction = settlementData.Faction;
            difficulty = settlementData.Difficulty;
        }

        int shipCount = 0;

        // Easy, Medium and Hard give 1, 2 and 3 ships; any other difficulty gives 0.
        switch (difficulty)
        {
            case Difficulty.Easy:
                shipCount = EASY_SHIP_COUNT;
                break;

            case Difficulty.Medium:
                shipCount = NORMAL_SHIP_COUNT;
                break;

            case Difficulty.Hard:
                shipCount = HARD_SHIP_COUNT;
                break;
        }

        NodeNetwork playerNetwork = GameObject.FindGameObjectWithTag(PLAYER_NETWORK_TAG).GetComponent<NodeNetwork>();
        NodeNetwork enemyNetwork = GameObject.FindGameObjectWithTag(ENEMY_NETWORK_TAG).GetComponent<NodeNetwork>();

        // Caps the count at the number of enemy nodes so that each ship gets its own node; Hard
        // with two enemy nodes spawns two ships.
        shipCount = Mathf.Min(shipCount, enemyNetwork.Nodes.Length);

        enemyShipData = new MissionMap.EnemyShipData[shipCount];

        for (int i = 0; i < enemyShipData.Length; ++i)
        {
            enemyShipData[i] = new MissionMap.EnemyShipData(Singleton<Account>.Instance.Level, faction, false);
        }

        // The integer overload of Range excludes its upper bound, so any player node can be picked
        // and the index stays in range.
        var playerPos = playerNetwork.Nodes[UnityEngine.Random.Range(0, playerNetwork.Nodes.Length)];
        PlayerSpawner.position = playerPos.myTransform.position;
        PlayerSpawner.rotation = playerPos.myTransform.rotation;

        var rnd = new Random();
        // Ordering by random keys shuffles the nodes, and Take then gives each ship a distinct
        // node.
        var spawners = enemyNetwork.Nodes.OrderBy(x => rnd.Next()).Take(shipCount).ToArray();

        List<Transform> ships = new List<Transform>();

        for(int i=0; i<shipCount; ++i)
        {
            ships.Add(SpawnEnemy(spawnPrefab, spawners[i].myTransform, enemyShipData[i]));

            if (enemyShipData[i].Adds != null)
            {
                int addCount = enemyShipData[i].Adds.Length;

                if (addCount > 0)
                {
                    addCounter = 0;
                    for(int j=0; j<addCount; ++j)
                    {
                        ships.Add(SpawnAdds(spawnPrefab, spawners[i].myTransform, enemyShipData[i]));
                    }
                }
            }
        }
    }

    private Transform SpawnEnemy(GameObject prefab, Transform pos, MissionMap.EnemyShipData enemyData)
    {
        var go = Instantiate(prefab, pos.position, pos.rotation);

        var enemyComponent = go.GetComponent<Enemy>();
        var enemyHealthComponent = go.GetComponent<EnemyHealth>();

        // A ship with escorts fights at three quarters of its level, clamped to 1..100. Example:
        // level 20 with escorts gives 15; with dynamic difficulty 2.7, total is 17, so damage is
        // 95, health is 11 + 5.5 × 15 = 93.5, sail integrity is 23.375 and speed is 23.4.
        float highLevelMultiplier = enemyData.Adds != null && enemyData.Adds.Length > 0 ? 0.75f : 1f;
        int level = Mathf.Clamp((int)(enemyData.Level * highLevelMultiplier), 1, 100);
        enemyComponent.Level = level;
        enemyComponent.Name = enemyData.Name;
        enemyComponent.ShipType = enemyData.ShipType;
        enemyComponent.Faction = enemyData.Faction;

        Debug.Log("Combat level is: " + level);
        Debug.Log("Dynamic difficulty is: " + Mathf.FloorToInt(Singleton<Account>.Instance.DynamicDifficulty));
        float total = level + Mathf.FloorToInt(Singleton<Account>.Instance.DynamicDifficulty);

        float damage = 10 + 5 * total;
        // Health grows with level alone, while damage and speed also include the floored dynamic
        // difficulty.
        float health = 11 + (4.0f + 0.1f * level) * level;
        // Speed stops growing at 50, which is reached when total is 150.
        float speed = Mathf.Min(20 + (0.2f) * total, 50);

        enemyComponent.Damage = damage;
        enemyHealthComponent.StartHealth = health;
        enemyHealthComponent.StartSailIntegrity = health / 4;
        enemyComponent.Speed = speed;

        return go.transform;
    }

    /// <summary>
    /// Reset before each ship's escorts, so escorts index that ship's own Adds from the start.
    /// </summary>
    int addCounter;
    int addLevel = -1;

    private Transform SpawnAdds(GameObject prefab, Transform spawn, MissionMap.EnemyShipData enemyData)
    {
        Vector2 rndCircle = UnityEngine.Random.insideUnitCircle;
        // Escorts appear at a random point within 100 units of the ship's node on the horizontal
        // plane, facing the same way as the node.
        var go = Instantiate(prefab, spawn.position + new Vector3(rndCircle.x * 100, 0f, rndCircle.y * 100), spawn.rotation);

        var enemyComponent = go.GetComponent<Enemy>();
        var enemyHealthComponent = go.GetComponent<EnemyHealth>();

        // Takes the escort type at addCounter and advances the counter, so the nth call for a ship
        // uses the nth entry in its Adds.
        ShipType t = enemyData.Adds[addCounter];
        addCounter++;

        // The escort level is 40 percent of the ship's level, clamped to 1..100. It is worked out
        // on the first call only and reused for every later escort this component spawns. Example:
        // level 20 gives 8.
        if (addLevel == -1)
        {
            addLevel = Mathf.Clamp((int)(enemyData.Level * 0.4f), 1, 100);
        }

        enemyComponent.Level = addLevel;
        enemyComponent.Name = string.Empty;
        enemyComponent.ShipType = t;

        // Uses the same damage, health and speed formulas as SpawnEnemy, fed by the escort level.
        float total = addLevel + Mathf.FloorToInt(Singleton<Account>.Instance.DynamicDifficulty);

        float damage = 10 + 5 * total;
        float health = 11 + (4.0f + 0.1f * addLevel) * addLevel;
        float speed = Mathf.Min(20 + (0.2f) * total, 50);

        enemyComponent.Damage = damage;
        enemyHealthComponent.StartHealth = health;
        enemyHealthComponent.StartSailIntegrity = health / 4;
        enemyComponent.Speed = speed;

        return go.transform;
    }
}
