/*
 * Serves spawn and despawn requests from EventManager using two named PathologicalGames pools, one
 * for projectiles and one for ships. The same handlers are added in OnEnable and removed in
 * OnDisable.
 */
using UnityEngine;
using PathologicalGames;

public class SpawnManager : MonoBehaviour {

    SpawnPool projectilePool;
    SpawnPool ShipsPool;

    /// <summary>
    /// OnEnable runs before Start, so these handlers can fire before Start caches the pools. Each
    /// handler therefore looks its pool up again while the field is still null.
    /// </summary>
    void OnEnable()
    {
        EventManager.OnRequestSpawnProjectile += EventManager_OnRequestSpawnProjectile;
        EventManager.OnDespawnProjectile += EventManager_OnDespawnProjectile;
        EventManager.OnRequestEnemy += EventManager_OnRequestEnemy;
        EventManager.OnShipRecycle += EventManager_OnEnemyRecycle;
    }

    void OnDisable()
    {
        EventManager.OnRequestSpawnProjectile -= EventManager_OnRequestSpawnProjectile;
        EventManager.OnDespawnProjectile -= EventManager_OnDespawnProjectile;
        EventManager.OnRequestEnemy -= EventManager_OnRequestEnemy;
        EventManager.OnShipRecycle -= EventManager_OnEnemyRecycle;
    }

    void Start()
    {
        projectilePool = PoolManager.Pools["Projectiles"];
        ShipsPool = PoolManager.Pools["Ships"];
    }

    GameObject EventManager_OnRequestEnemy(GameObject item)
    {
        if (ShipsPool == null)
        {
            ShipsPool = PoolManager.Pools["Ships"];
        }

        var spawnedObj = ShipsPool.Spawn(item);

        return spawnedObj.gameObject;
    }

    void EventManager_OnEnemyRecycle(Transform item)
    {
        if (item == null) return;

        if (ShipsPool == null)
        {
            ShipsPool = PoolManager.Pools["Ships"];
        }

        if (ShipsPool != null)
        {
            // The ship is reparented under this manager before it goes back to the pool.
            item.SetParent(this.transform);
            ShipsPool.Despawn(item.transform);
        }
    }

    GameObject EventManager_OnRequestSpawnProjectile(GameObject item)
    {
        if(projectilePool == null)
        {
            projectilePool = PoolManager.Pools["Projectiles"];
        }

        // Spawn the projectile using the PoolManager
        var spawnedObj = projectilePool.Spawn(item);

        return spawnedObj.gameObject;
    }

    void EventManager_OnDespawnProjectile(GameObject item)
    {
        if(projectilePool == null)
        {
            projectilePool = PoolManager.Pools["Projectiles"];
        }

        if (projectilePool != null)
        {
            // Despawn the projectile if it's currently spawned using the SpawnPool component
            if (projectilePool.IsSpawned(item.transform))
            {
                projectilePool.Despawn(item.transform);
            }
        }
    }
}
