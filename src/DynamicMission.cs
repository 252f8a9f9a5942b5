/*
 * Builds a mission at run time instead of using hand-placed enemies. Awake picks the spawn prefab
 * from the Database and registers for a remote config value that sets the difficulty modifier.
 * Start puts the player on a random node of the NodeNetwork, with an optional ally beside it, and
 * puts the enemy and its adds at one of that node's connections. It hands the spawned ships to
 * DynamicDestructibles and rewires a DestroyTargets condition to require them before calling
 * base.Start. Each ship's stats come from its level, the account's item level and
 * GetDynamicDifficulty, and losing every ally fails the mission.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.RemoteConfig;

/// <summary>
/// Allows spawning enemies dynamically
/// </summary>
public class DynamicMission : Mission
{
    public MissionDestructibles DynamicDestructibles;
    public NodeNetwork spawnNetwork;
    public Transform PlayerSpawner;
    public Transform SpawnParent;
    private GameObject spawnPrefab;

    private List<Transform> allyList = new List<Transform>();

    private MissionMap.EnemyShipData enemyShipData;

    /// <summary>
    /// The callback registered in Awake copies this entry's value into dynamicDifficultyModifier,
    /// which stays 0.25 until that happens.
    /// </summary>
    RemoteConfigObject DynamicDifficulty = new RemoteConfigObject();
    private float dynamicDifficultyModifier = 0.25f;

    /// <summary>
    /// Index of the next entry of enemyShipData.Adds to spawn; each SpawnAdds call advances it by
    /// one.
    /// </summary>
    private int addCounter = 0;

    /// <summary>
    /// Level shared by all adds; -1 means it has not been computed yet, and the first SpawnAdds
    /// call sets it.
    /// </summary>
    private int addLevel = -1;

    protected override void OnEnable()
    {
        base.OnEnable();
        EventManager.OnAllyKilled += EventManager_OnAllyKilled;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        EventManager.OnAllyKilled -= EventManager_OnAllyKilled;
    }

    protected void Awake()
    {
        // This may be null here; Start replaces a null value before any spawning reads it.
        enemyShipData = PlayerData.CurrentEnemy;

        bool wanderer = true;
        string text = wanderer ? "<color=green>Wanderer</color>." : "<color=orange>Test Unit</color>. Test unit is added to the Database, be carefull... Click here to edit spawn";
        Debug.Log("Hardcoded: Currently spawning the " + text + " -Sam");

        if (wanderer)
        {
            spawnPrefab = Database.Instance.GetEnemy("Wanderer").Prefab;
        }
        else
        {
            spawnPrefab = Database.Instance.GetEnemy("Test").Prefab;
        }

        DynamicDifficulty.Key = "dynamic_difficulty_modifier";
        DynamicDifficulty.OnValidate(value =>
        {
            dynamicDifficultyModifier = (float)value;

        }, null);
    }

    protected override void Start()
    {
        if (enemyShipData == null)
        {
            Debug.LogError("Enemy ship data is null, creating new one");
            // A fresh record is built from the account level and stored back in
            // PlayerData.CurrentEnemy, so SpawnAdds reads a non-null faction from it later.
            enemyShipData = new MissionMap.EnemyShipData(Account.Instance.Level, false);
            PlayerData.CurrentEnemy = enemyShipData;
        }

        spawnNetwork = FindObjectOfType<NodeNetwork>();
        // The integer Random.Range excludes its upper bound, so any index from 0 to Length - 1 can
        // be picked; Nodes must hold at least one node.
        NodeNetwork.Node spawn = spawnNetwork.Nodes[Random.Range(0, spawnNetwork.Nodes.Length)];

        PlayerSpawner.position = spawn.myTransform.position;

        Transform ally = null;
        if (PlayerData.CurrentAlly != null)
        {
            MissionMap.EnemyShipData allyData = PlayerData.CurrentAlly;
            GameObject prefab = Database.Instance.GetEnemy("Ally").Prefab;
            ally = SpawnAlly(prefab, spawn.myTransform.position, allyData);
            allyList.Add(ally);
        }

        Debug.Log("<color=yellow>Todo:</color> Set random enemies here");

        // The enemy spawns at a random neighbour of the player's node, so the two sides start
        // apart; the LookAt calls below turn the player and allies toward it.
        Transform spawnPoint = spawn.NodeConnections[Random.Range(0, spawn.NodeConnections.Length)];

        List<Transform> spawnList = new List<Transform>();
        spawnList.Add(SpawnEnemy(spawnPrefab, spawnPoint.position));
        // One add is spawned per entry in Adds, all scattered around the same point; a null or
        // empty Adds spawns only the main enemy.
        if (enemyShipData.Adds != null)
        {
            int amountOfAdds = enemyShipData.Adds.Length;
            if (amountOfAdds > 0)
            {
                for (int i = 0; i < amountOfAdds; i++)
                {
                    spawnList.Add(SpawnAdds(spawnPrefab, spawnPoint));
                }
            }
        }

        if (DynamicDestructibles != null)
        {
            DynamicDestructibles.SetDestructibles(spawnList);
        }

        PlayerSpawner.LookAt(spawnPoint.position);

       
        for (int i = allyList.Count - 1; i >= 0; i--)
        {
            allyList[i].LookAt(spawnPoint.position);
        }

        ObjectiveConditionData globalCondition = null;
        // Only the last DestroyTargets condition found across all objectives is kept, so earlier
        // ones keep their authored settings.
        for (int i = 0; i < Objectives.Count; i ++)
        {
            for (int j = 0; j < Objectives[i].ObjectiveConditionData.Count; j ++)
            {
                if (Objectives[i].ObjectiveConditionData[j].ConditionType == ConditionType.DestroyTargets)
                {
                    globalCondition = Objectives[i].ObjectiveConditionData[j];
                }
            }
        }

        if (globalCondition != null && DynamicDestructibles != null)
        {
            // The required count becomes the number of items DynamicDestructibles holds after
            // SetDestructibles, and the condition watches only that set.
            globalCondition.RequiredTargets = (uint)DynamicDestructibles.DestructibleItems.Length;
            globalCondition.Destructibles = new MissionDestructibles[] { DynamicDestructibles };
        }


        // This is called only after the condition above has been rewired, so the base setup sees
        // the new target count.
        base.Start();
    }

    private Transform SpawnAlly(GameObject prefab, Vector3 position, MissionMap.EnemyShipData allyData)
    {
        // The ally lands within 100 units of the player spawn on the horizontal plane.
        Vector2 inside = Random.insideUnitCircle;
        GameObject enemy = Instantiate(prefab, position + new Vector3(inside.x * 100, 0, inside.y * 100), Quaternion.identity);

        StoryAlly ally = enemy.GetComponent<StoryAlly>();
        EnemyHealth health = enemy.GetComponent<EnemyHealth>();

        float dynamicLevelModifier = 1;
        if (allyData.Adds != null && allyData.Adds.Length > 0)
        {
            //Desensitize
            dynamicLevelModifier *= 0.75f;
        }

        // Having adds cuts the ally's level by a quarter, clamped to 1..100; for example, level 20
        // with adds gives 15.
        int adjustedLevel = Mathf.Clamp((int)(allyData.Level * dynamicLevelModifier), 1, 100);
        ally.Level = adjustedLevel;

        ally.Name = allyData.Name;
        ally.LocalisedName = allyData.LocalisedName;
        ally.ShipType = allyData.ShipType;
        ally.Faction = allyData.Faction;

        UnityEngine.Debug.Log("Combat level is: " + adjustedLevel);

        UnityEngine.Debug.Log("Dynamic difficulty is: " + GetDynamicDifficulty(adjustedLevel));

        // With level 15: attack 85, defense 11 + 5.5 * 15 = 93.5, health 280.5, sail integrity
        // 70.125, speed 23.
        float attack = 10 + 5 * adjustedLevel;
        float defense = 11 + (4 + 0.1f * adjustedLevel) * adjustedLevel;
        float health_ = (defense) * 3;
        float speed = Mathf.Min(20 + 0.2f * adjustedLevel, 50);

        ally.Damage = attack;
        health.StartHealth = health_;
        health.StartSailIntegrity = health_ / 4;
        ally.Speed = speed;


        return enemy.transform;
    }

    private Transform SpawnEnemy(GameObject prefab, Vector3 position)
    {
        GameObject enemy = Instantiate(prefab, position, Quaternion.identity);

        Enemy ai = enemy.GetComponent<Enemy>();
        EnemyHealth health = enemy.GetComponent<EnemyHealth>();

        float dynamicLevelModifier = 1;
        if (enemyShipData.Adds != null && enemyShipData.Adds.Length > 0)
        {
            //Desensitize
            dynamicLevelModifier *= 0.75f;
        }

        int adjustedLevel = Mathf.Clamp((int)(enemyShipData.Level * dynamicLevelModifier), 1, 100);
        // The level shown on the enemy is set before the item-level reduction below, so the
        // displayed level and the stats can differ.
        ai.Level = adjustedLevel;

        ai.Name = enemyShipData.Name;
        ai.ShipType = enemyShipData.ShipType;
        ai.Faction = enemyShipData.Faction;

        Debug.Log("Combat level is: " + adjustedLevel);

        UnityEngine.Debug.Log("Dynamic difficulty is: " + GetDynamicDifficulty(adjustedLevel));

        int itemLevel = Account.Instance.GetItemLevel();
        // An item level of 200 or more gives modifier 0 and leaves the level unchanged, while 0
        // keeps only 15% of it. For example, item level 100 gives modifier 0.5, and level 40
        // becomes round(40 * 0.575) = 23.
        float itemLevelModifier = 1 - Mathf.Clamp01((float)itemLevel / 200);
        adjustedLevel = Mathf.RoundToInt(adjustedLevel * (1 - itemLevelModifier * 0.85f));

        Debug.Log("Combat level based on Item Level is: " + adjustedLevel);

        float dynamicDifficulty = GetDynamicDifficulty(adjustedLevel);

        Debug.Log("Adjusted Level is: " + dynamicDifficulty);

        // With level 23 and difficulty 28: attack 1.5 * 29 + 28 = 71.5, defense 43.5 + 9.3 * 23 =
        // 257.4, sail integrity 64.35, speed 25.6.
        float attack = 1.5f * (dynamicDifficulty + 1) + (dynamicDifficulty);
        float defense = 1.5f * (dynamicDifficulty + 1) + (7 + 0.1f * adjustedLevel) * adjustedLevel;
        float health_ = (defense);
        float speed = Mathf.Min(20 + 0.2f * dynamicDifficulty, 50);

        ai.Damage = attack;
        health.StartHealth = health_;
        health.StartSailIntegrity = health_ / 4;
        ai.Speed = speed;


        return enemy.transform;
    }

    private Transform SpawnAdds(GameObject prefab, Transform spawn)
    {
        Vector2 inside = Random.insideUnitCircle;
        GameObject enemy = Instantiate(prefab, spawn.position + new Vector3(inside.x * 100, 0, inside.y * 100), Quaternion.identity);
        Enemy ai = enemy.GetComponent<Enemy>();
        EnemyHealth health = enemy.GetComponent<EnemyHealth>();

        // Start has already stored enemyShipData in PlayerData.CurrentEnemy, so adds share the
        // main enemy's faction.
        ai.Faction = PlayerData.CurrentEnemy.Faction;

        // addCounter indexes Adds in spawn order, so Start must call this at most Adds.Length
        // times.
        ShipType addType = enemyShipData.Adds[addCounter];
        addCounter++;

        if (addLevel == -1)
        {
            // Adds use 40% of the enemy level, clamped to 1..100; for example, level 40 gives 16.
            addLevel = Mathf.Clamp((int)(enemyShipData.Level * 0.4f), 1, 100);
        }

        ai.Level = addLevel;
        ai.Name = string.Empty;
        ai.ShipType = addType;

        int itemLevel = Account.Instance.GetItemLevel();
        float itemLevelModifier = 1 - Mathf.Clamp01((float)itemLevel / 200);
        // The reduced level is kept local, so addLevel stays the same for every add.
        int adjustedLevel = Mathf.RoundToInt(addLevel * (1 - itemLevelModifier * 0.85f));

        float dynamicDifficulty = GetDynamicDifficulty(adjustedLevel);

        // Adds use a multiplier of 3 where the main enemy uses 1.5, plus three times the
        // difficulty where the main enemy adds it once.
        float attack = 3 * (dynamicDifficulty + 1) + (dynamicDifficulty * 3);
        float defense = 3 * (dynamicDifficulty + 1) + (7 + 0.1f * adjustedLevel) * adjustedLevel;
        float health_ = (defense);
        float speed = Mathf.Min(20 + 0.2f * dynamicDifficulty, 50);

        ai.Damage = attack;
        health.StartHealth = health_;
        health.StartSailIntegrity = health_ / 4;
        ai.Speed = speed;

        PlayerData.CurrentEnemy = enemyShipData;

        return enemy.transform;
    }

    private float GetDynamicDifficulty(int level)
    {
        // The account bonus is floored and capped at a quarter of the level (the default
        // modifier), and the result is never below 1. For example, level 20 with an account value
        // of 3.7 gives min(23, 25) = 23, and with 8.2 gives min(28, 25) = 25.
        return Mathf.Max(Mathf.Min(level + Mathf.FloorToInt(Account.Instance.DynamicDifficulty), level + level * dynamicDifficultyModifier), 1);
    }

    private void EventManager_OnAllyKilled(Transform ally)
    {
        // Allies are matched by instance ID. Any ally death that leaves the list empty fails the
        // mission, even when the killed transform was not in the list.
        allyList.RemoveAll(x => x.GetInstanceID() == ally.GetInstanceID());

        if (allyList.Count <= 0)
        {
            MissionEvents.ExternalFailMission();
        }
    }
}
