/*
 * Creates a follow marker for each enemy or ally that EventManager registers. About once a second
 * it reorders the markers so the ones for nearer targets draw on top. Enemy and ally markers share
 * one list of SpawnedEnemy entries under spawnParent. The player transform comes from the register
 * event or from RequestPlayer polling in the update loop, and sorting is skipped until it is
 * known. The update loop is a coroutine that starts a new copy of itself after each one-second
 * wait.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StatusUISpawner : MonoBehaviour
{
    /// <summary>
    /// Pairs a tracked transform with its marker. Distance is rewritten on each sort pass.
    /// </summary>
    private class SpawnedEnemy
    {
        public Transform Transform;
        public EnemyStatusFollow Status;
        public float Distance;

        public SpawnedEnemy(Transform transform, EnemyStatusFollow status)
        {
            this.Transform = transform;
            this.Status = status;
        }
    }

    [SerializeField]
    private GameObject enemyStatusUI;

    [SerializeField]
    private GameObject allyStatusUI;

    [SerializeField]
    private RectTransform spawnParent;

    private List<SpawnedEnemy> spawnedEnemies = new List<SpawnedEnemy>();
    /// <summary>
    /// One cached WaitForSeconds is reused on every pass, so each pass does not allocate a new one.
    /// </summary>
    private readonly WaitForSeconds updateRate = new WaitForSeconds(1.0f);

    private Transform player;
    private bool playerInit;
    private IEnumerator updateCoroutine;

    private void Awake()
    {
        EventManager.OnRegisterEnemy += EventManager_OnRegisterEnemy;
        EventManager.OnRegisterAlly += EventManager_OnRegisterAlly;
        EventManager.OnRegisterPlayer += EventManager_OnRegisterPlayer;

        playerInit = false;
    }

    private void OnDestroy()
    {
        EventManager.OnRegisterEnemy -= EventManager_OnRegisterEnemy;
        EventManager.OnRegisterAlly -= EventManager_OnRegisterAlly;
        EventManager.OnRegisterPlayer -= EventManager_OnRegisterPlayer;
    }

    void Start()
    {
        StartCoroutine( updateCoroutine = UpdateCoroutine());
    }

    private IEnumerator UpdateCoroutine()
    {
        // Polling runs only while no player is known, and only until RequestPlayer returns a
        // transform.
        if(!playerInit)
        {
            if(player == null)
            {
                player = EventManager.RequestPlayer();
                if(player != null)
                    playerInit = true;
            }
        }

        if (playerInit)
        {
            // Drop entries whose target or marker has been destroyed since the last pass.
            spawnedEnemies.RemoveAll(x => x.Transform == null || x.Status == null);
            var count = spawnedEnemies.Count;
            for (int i = 0; i < count; ++i)
            {
                // Squared distance gives the same order as true distance and skips the square
                // root.
                spawnedEnemies[i].Distance = Vector3.SqrMagnitude(spawnedEnemies[i].Transform.position - player.position);
            }

            // Sorting far to near gives the farthest marker sibling index 0, and later siblings
            // render over earlier ones. For example, squared distances 400, 100 and 900 sort to
            // 900, 400, 100, so the target at 100 gets the last index and draws on top.
            spawnedEnemies = spawnedEnemies.OrderByDescending(x => x.Distance).ToList();
            for (int i = 0; i < count; ++i)
            {
                spawnedEnemies[i].Status.transform.SetSiblingIndex(i);
            }
        }


        yield return updateRate;

        // Each pass ends by starting a fresh coroutine instead of looping, so the chain continues
        // only while each new coroutine runs to its end.
        StartCoroutine( updateCoroutine = UpdateCoroutine());
    }

    private void EventManager_OnRegisterEnemy(Transform enemy)
    {
        // A transform registered twice keeps its first marker.
        if (spawnedEnemies.FindIndex(x => x.Transform == enemy) != -1)
        {
            return;
        }


        // Passing false for worldPositionStays keeps the prefab's local layout under spawnParent.
        var instance = Instantiate(enemyStatusUI, spawnParent, false);
        var status = instance.GetComponent<EnemyStatusFollow>();
        status.SetTarget(enemy);
        spawnedEnemies.Add(new SpawnedEnemy(enemy, status));
    }

    private void EventManager_OnRegisterAlly(Transform ally)
    {
        // Allies are checked against the same list as enemies, so a transform already tracked as
        // an enemy gets no ally marker.
        if (spawnedEnemies.FindIndex(x => x.Transform == ally) != -1)
        {
            return;
        }

        var instance = Instantiate(allyStatusUI, spawnParent, false);
        var status = instance.GetComponent<EnemyStatusFollow>();
        status.SetTarget(ally);
        spawnedEnemies.Add(new SpawnedEnemy(ally, status));
    }

    private void EventManager_OnRegisterPlayer(Transform _player)
    {
        // An event-supplied player replaces any polled one and stops further polling.
        player = _player;
        playerInit = true;
    }
}
