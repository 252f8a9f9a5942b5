/*
 * Runs the mission map scene with a fixed pool of NPC ships that are created once in Initialise
 * and then moved between a spawned list and a despawned list rather than created or destroyed. Map
 * locations arrive through OnRegisterMapIcon and are copied into an array, and the spawners pick
 * start and end points from that array. Repeating coroutines spawn ambient ships every few seconds
 * and rebuild quest requirements every three seconds, and a ship that finishes its path goes back
 * to the pool and triggers a replacement. A convoy quest returns pool ships to reserve room for
 * attackers that always pursue the player, spawns an ally near the player, and ends when the
 * player enters the delivery settlement or abandons the quest. Event handlers are attached in
 * OnEnable and detached in OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using WelbeVel;
using WelbeVel.Analytics;
using WelbeVel.Hub;
using WelbeVel.Quests;

namespace MissionMap
{
    public class MissionMap : MonoBehaviour
    {
        /// <summary>
        /// Pairs a treasure ID with the scene point where its treasure is placed, filled in through
        /// the inspector.
        /// </summary>
        [Serializable]
        private class TreasureLocation
        {
            public TreasureID TreasureID;

            public Transform Transform;
        }

        /// <summary>
        /// Pairs a database location with the icon transform that registered it, giving the
        /// spawners a world position for each location.
        /// </summary>
        private class MissionMapLocation
        {
            public Database.Location Location;

            public Transform Transform;
        }

        public GameObject NPCShipPrefab;
        [SerializeField]
        private GameObject DeathPilePrefab;
        [SerializeField]
        private TreasureLocation[] TreasureLocations;
        [SerializeField]
        private GameObject TreasurePrefab;
        /// <summary>
        /// locationsList grows with every registration, while locations is the array the spawners
        /// index; the array is rebuilt in Initialise and again on each later registration once
        /// initialised is true.
        /// </summary>
        private List<MissionMapLocation> locationsList = new List<MissionMapLocation>();
        private MissionMapLocation[] locations;
        private GameObject allyShip;
        private Transform player;
        private int lastSpawnIndex;
        /// <summary>
        /// Pool ships move between these two lists after Initialise; the ally ship belongs to
        /// neither list.
        /// </summary>
        private List<GameObject> npcSpawnedShips = new List<GameObject>();
        private List<GameObject> npcDespawnedShips = new List<GameObject>();
        /// <summary>
        /// Compared against a squared distance, so ships closer than 50 units (the square root of
        /// 2500) count as too close.
        /// </summary>
        private const float SHIP_SPAWN_DISTANCE = 2500f;
        /// <summary>
        /// Upper bound on concurrent pursuers, counted through the request and despawn
        /// pursuing-enemy events.
        /// </summary>
        private const int MAX_PERSUING_SHIPS = 4;
        private int currentPersuingShips;
        /// <summary>
        /// Replaced with a new list on every trigger event, so a reference kept from before only
        /// holds the old contents.
        /// </summary>
        public List<Transform> shipsInRange = new List<Transform>();
        private int maxShips = 15;
        /// <summary>
        /// Must stay no greater than maxShips, because SpawnInitialShips takes one pool ship per
        /// spawn without checking that the pool has any left.
        /// </summary>
        private int initialShipSpawns = 10;
        private bool initialised;
        private IEnumerator updateQuestRequiredLocations;
        private bool stopSpawning;
        /// <summary>
        /// reservedAttackers is how many convoy attackers the current quest wants, and
        /// activeAttackers is how many spawns have been tried; SpawnShip leaves their difference in
        /// the pool.
        /// </summary>
        private int reservedAttackers;
        private int activeAttackers;
        private FactionType attackerFaction;
        /// <summary>
        /// Index into locations of the convoy delivery settlement, where attackers appear.
        /// </summary>
        private int attackerSpawnLocation;
        private SettlementConvoyQuest convoyQuest;
        private IEnumerator attackingShipsSpawner;

        private void Awake()
        {
            Input.multiTouchEnabled = true;
            SecurePlayerPrefs.SetInt("LoadHub", 0);
            currentPersuingShips = 0;

            Account account = Singleton<Account>.Instance;
            // Creates one death pile per pile stored on the account and places it at that pile's
            // saved position.
            for (int pileIndex = 0; pileIndex < account.DeathInventoryPileCount; pileIndex++)
            {
                DeathPile deathPile = Instantiate(DeathPilePrefab).GetComponent<DeathPile>();
                deathPile.DeathPileInstance = account.DeathPilePosition(pileIndex);
                deathPile.transform.position = deathPile.DeathPileInstance.Position;
            }

            lastSpawnIndex = -1;

            // Treasure maps whose ID has no configured location are skipped rather than placed.
            for (int i = account.ActiveTreasureMaps.Property.Count - 1; i >= 0; i--)
            {
                int treasureIndex = Array.FindIndex(TreasureLocations,
                    x => x.TreasureID == Singleton<Account>.Instance.ActiveTreasureMaps.Property[i]);
                if (treasureIndex == -1)
                    continue;

                // Created under this object and then detached, so the treasure ends up as a root
                // object at the configured position.
                MapTreasure treasure = Instantiate(TreasurePrefab, transform).GetComponent<MapTreasure>();
                treasure._transform.SetParent(null);
                treasure._transform.position = TreasureLocations[treasureIndex].Transform.position;
                treasure.TreasureID = TreasureLocations[treasureIndex].TreasureID;
            }
        }

        private void OnEnable()
        {
            MissionMapEvents.OnShipPathComplete += OnShipPathComplete;
            MissionMapEvents.OnRegisterMapIcon += OnRegisterMapIcon;
            MissionMapEvents.OnRequestSettlementLocation += MissionMapEvents_OnRequestSettlementLocation;
            MissionMapEvents.OnRequestPersuingEnemy += MissionMapEvents_OnRequestPersuingEnemy;
            MissionMapEvents.OnDespawnPersuingEnemy += MissionMapEvents_OnDespawnPersuingEnemy;
            MissionMapEvents.OnSpawnConvoyAttackers += MissionMapEvents_OnSpawnConvoyAttackers;
            MissionMapEvents.OnEnterSettlement += MissionMapEvents_OnEnterSettlement;
            MissionMapEvents.OnAbandonConvoyQuest += MissionMapEvents_OnAbandonConvoyQuest;
            AnalyticsFacilitator.IAPLocation = "MissionMap";
            AnalyticsManager.CreateScreen("MissionMap");
        }

        private void OnDisable()
        {
            MissionMapEvents.OnShipPathComplete -= OnShipPathComplete;
            MissionMapEvents.OnRegisterMapIcon -= OnRegisterMapIcon;
            MissionMapEvents.OnRequestSettlementLocation -= MissionMapEvents_OnRequestSettlementLocation;
            MissionMapEvents.OnRequestPersuingEnemy -= MissionMapEvents_OnRequestPersuingEnemy;
            MissionMapEvents.OnDespawnPersuingEnemy -= MissionMapEvents_OnDespawnPersuingEnemy;
            MissionMapEvents.OnSpawnConvoyAttackers -= MissionMapEvents_OnSpawnConvoyAttackers;
            MissionMapEvents.OnEnterSettlement -= MissionMapEvents_OnEnterSettlement;
            MissionMapEvents.OnAbandonConvoyQuest -= MissionMapEvents_OnAbandonConvoyQuest;
        }

        private void Start()
        {
            // The player transform must be set before any ally or attacker spawn, since both read
            // its position.
            player = MissionMapEvents.RequestPlayer();
            Initialise();
            QuestManager.CheckMainQuest();
            QuestManager.CheckStoryQuest();
            InitSettlementQuest();
            // The field keeps the running enumerator, and each pass of the loop replaces it with
            // the next link.
            StartCoroutine(updateQuestRequiredLocations = UpdateQuestRequiredLocations());
            if (!Singleton<Account>.Instance.SessionStarted)
            {
                EventManager.SessionStart();
            }
        }

        /// <summary>
        /// Waits three seconds of real time, which ignores the time scale, then clears and rebuilds
        /// quest requirements, announces the update, and starts a fresh copy of itself, so the
        /// refresh repeats without end.
        /// </summary>
        private IEnumerator UpdateQuestRequiredLocations()
        {
            yield return new WaitForSecondsRealtime(3f);
            QuestManager.ClearRequirements();
            QuestManager.HandleRequirements();
            HubEvents.QuestListUpdated();
            StartCoroutine(updateQuestRequiredLocations = UpdateQuestRequiredLocations());
        }

        /// <summary>
        /// Copies the locations registered so far into the array, fills the pool with maxShips
        /// inactive ships, and creates the separate ally ship.
        /// </summary>
        private void Initialise()
        {
            locations = locationsList.ToArray();
            npcDespawnedShips = new List<GameObject>();
            Transform[] shipTransforms = new Transform[maxShips];
            for (int i = 0; i < maxShips; i++)
            {
                // Each ship is created under this object, then detached, deactivated and
                // registered with MissionMapEvents before it is ever spawned.
                npcDespawnedShips.Add(Instantiate(NPCShipPrefab, transform));
                npcDespawnedShips[i].transform.SetParent(null);
                shipTransforms[i] = npcDespawnedShips[i].transform;
                npcDespawnedShips[i].SetActive(false);
                MissionMapEvents.RegisterShip(npcDespawnedShips[i].transform);
            }

            allyShip = Instantiate(NPCShipPrefab, transform);
            allyShip.name = "AllyShip";
            allyShip.transform.SetParent(null);
            allyShip.SetActive(false);

            if (!stopSpawning)
            {
                // Started by name because StopCoroutine with a string only stops coroutines that
                // were started with a string; stopSpawning lets a StopSpawning call made before
                // Start skip them.
                StartCoroutine("SpawnInitialShips");
                StartCoroutine("ShipSpawnDelay");
            }
            initialised = true;
        }

        protected void InitSettlementQuest()
        {
            // Walks the quests backwards, skips null entries, and tells each remaining quest that
            // the mission map was entered.
            for (int i = QuestManager.Quests.Count - 1; i >= 0; i--)
            {
                if (QuestManager.Quests[i] != null)
                {
                    QuestManager.Quests[i].QuestData.EnterMissionMap();
                }
            }
        }

        /// <summary>
        /// Waits 3 to 6 seconds of scaled time, spawns one ship, and restarts itself by name so
        /// that StopSpawning can end the chain.
        /// </summary>
        private IEnumerator ShipSpawnDelay()
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 6f));
            StartCoroutine(SpawnShip());
            StartCoroutine("ShipSpawnDelay");
        }

        private IEnumerator SpawnShip()
        {
            // Keeps enough pool ships for the attackers still to come: with 4 reserved and 1
            // active, a pool of 3 skips the spawn, while a pool of 4 spawns one.
            if (npcDespawnedShips.Count <= reservedAttackers - activeAttackers)
                yield break;

            npcSpawnedShips.Add(npcDespawnedShips[0]);
            npcDespawnedShips.RemoveAt(0);

            // The start differs from the previous spawn's start and the end differs from the
            // start, so at least two locations are required or the loops cannot finish.
            int randomStart = UnityEngine.Random.Range(0, locations.Length);
            int randomEnd = randomStart;
            while (lastSpawnIndex == randomStart)
            {
                randomStart = UnityEngine.Random.Range(0, locations.Length);
            }
            while (randomEnd == randomStart)
            {
                randomEnd = UnityEngine.Random.Range(0, locations.Length);
            }
            lastSpawnIndex = randomStart;

            Vector3 startPosition = locations[randomStart].Transform.position;
            Vector3 endPosition = locations[randomEnd].Transform.position;
            // Atan2 of the x and z differences gives the yaw from +Z toward +X; an end point
            // straight along +X from the start gives 90 degrees.
            float startAngle = Mathf.Rad2Deg * Mathf.Atan2(endPosition.x - startPosition.x, endPosition.z - startPosition.z);

            MapShip ship = npcSpawnedShips[npcSpawnedShips.Count - 1].GetComponent<MapShip>();
            ship.ShipData = MissionMapShipData.GenerateShip();
            ship.AlwaysPersue = false;
            ship.SetAlly(false);
            ship.SpawnShip();
            ship.transform.position = startPosition;
            ship.transform.eulerAngles = new Vector3(0f, startAngle, 0f);
            ship.Rigidbody.velocity = Vector3.zero;
            ship.PlaySpawnAnimation();

            // These handlers are removed again whenever the ship returns to the pool, so every
            // spawn adds exactly one pair.
            TriggerObject shipTrigger = ship.CombatTrigger;
            shipTrigger.OnTriggerEnterEvent += OnShipTriggerEnter;
            shipTrigger.OnTriggerEmptyEvent += OnShipTriggerEmpty;

            // The ship is placed and given its data while still inactive, then activated and given
            // its target on the next frame.
            yield return null;

            ship.gameObject.SetActive(true);
            ship.SetTarget(locations[randomEnd].Transform.position);
        }

        /// <summary>
        /// Places the ally ship at a random point within 125 units of the player on the XZ plane
        /// and gives it the player's heading.
        /// </summary>
        private IEnumerator SpawnAllyShip()
        {
            MapShip ship = allyShip.GetComponent<MapShip>();
            ship.ShipData = PlayerData.CurrentAlly;
            ship.AlwaysPersue = false;
            ship.SetAlly(true);
            ship.SpawnShip();

            Vector2 randomPos = UnityEngine.Random.insideUnitCircle * 125f;
            Vector3 randomPos3D = player.position + new Vector3(randomPos.x, 0f, randomPos.y);
            NavMeshHit navHit;
            // Moves the point to the nearest NavMesh position within 1000 units; if none is found,
            // the unsnapped point is used.
            if (NavMesh.SamplePosition(randomPos3D, out navHit, 1000f, NavMesh.AllAreas))
            {
                randomPos3D = navHit.position;
            }

            ship.transform.position = randomPos3D;
            ship.transform.eulerAngles = player.eulerAngles;
            ship.Rigidbody.velocity = Vector3.zero;
            ship.SkipSpawnAnimation();

            yield return null;

            ship.gameObject.SetActive(true);
            ship.SetTarget(player.position);
            // The ally is registered only after it has been activated.
            MissionMapEvents.RegisterAlly(allyShip.transform);
        }

        /// <summary>
        /// Needs only one free pool ship, because attackers are the ships the reservation in
        /// SpawnShip holds back.
        /// </summary>
        private IEnumerator SpawnAttackingShip()
        {
            if (npcDespawnedShips.Count == 0)
                yield break;

            npcSpawnedShips.Add(npcDespawnedShips[0]);
            npcDespawnedShips.RemoveAt(0);

            Vector3 startPosition = locations[attackerSpawnLocation].Transform.position;
            // Faces the player's position as it is at spawn time, and the target set after the
            // one-frame wait is also a single snapshot of that position.
            float startAngle = Mathf.Rad2Deg * Mathf.Atan2(player.position.x - startPosition.x, player.position.z - startPosition.z);

            MapShip ship = npcSpawnedShips[npcSpawnedShips.Count - 1].GetComponent<MapShip>();
            ship.ShipData = MissionMapShipData.GenerateShip(attackerFaction);
            // AlwaysPersue marks the ship as a convoy attacker, which is how
            // DespawnConvoyAttackers finds it.
            ship.AlwaysPersue = true;
            ship.SetAlly(false);
            ship.SpawnShip();
            ship.transform.position = startPosition;
            ship.transform.eulerAngles = new Vector3(0f, startAngle, 0f);
            ship.Rigidbody.velocity = Vector3.zero;
            ship.PlaySpawnAnimation();

            TriggerObject shipTrigger = ship.CombatTrigger;
            shipTrigger.OnTriggerEnterEvent += OnShipTriggerEnter;
            shipTrigger.OnTriggerEmptyEvent += OnShipTriggerEmpty;

            yield return null;

            ship.gameObject.SetActive(true);
            ship.SetTarget(player.position);
        }

        /// <summary>
        /// Places initialShipSpawns pool ships at random points along random routes, rejecting any
        /// position within 50 units of an earlier ship by picking a new route, then activates them
        /// all one frame later.
        /// </summary>
        private IEnumerator SpawnInitialShips()
        {
            int[] randomStart = new int[initialShipSpawns];
            int[] randomEnd = new int[initialShipSpawns];

            for (int i = 0; i < initialShipSpawns; i++)
            {
                npcSpawnedShips.Add(npcDespawnedShips[0]);
                npcDespawnedShips.RemoveAt(0);
                MapShip ship = npcSpawnedShips[npcSpawnedShips.Count - 1].GetComponent<MapShip>();

                bool tooClose = true;
                while (tooClose)
                {
                    tooClose = false;
                    // Start and end begin equal, so the inner loop below always picks an end that
                    // differs from the start.
                    randomStart[i] = randomEnd[i] = UnityEngine.Random.Range(0, locations.Length);
                    while (lastSpawnIndex == randomStart[i])
                    {
                        randomStart[i] = UnityEngine.Random.Range(0, locations.Length);
                    }
                    while (randomEnd[i] == randomStart[i])
                    {
                        randomEnd[i] = UnityEngine.Random.Range(0, locations.Length);
                    }

                    ship.MoveToRandomPointOnPath(locations[randomStart[i]].Transform.position, locations[randomEnd[i]].Transform.position);

                    for (int other = 0; other < i; other++)
                    {
                        // Only ships placed earlier in this loop are compared, at indices below i.
                        if (Vector3.SqrMagnitude(npcSpawnedShips[other].transform.position - ship.transform.position) < SHIP_SPAWN_DISTANCE)
                        {
                            tooClose = true;
                        }
                    }

                    if (tooClose)
                    {
                        ship.MoveToRandomPointOnPath(locations[randomStart[i]].Transform.position, locations[randomEnd[i]].Transform.position);
                    }
                }

                lastSpawnIndex = randomStart[i];
                ship.ShipData = MissionMapShipData.GenerateShip();
                ship.SpawnShip();
                ship.Rigidbody.velocity = Vector3.zero;
                ship.SkipSpawnAnimation();

                TriggerObject shipTrigger = ship.CombatTrigger;
                shipTrigger.OnTriggerEnterEvent += OnShipTriggerEnter;
                shipTrigger.OnTriggerEmptyEvent += OnShipTriggerEmpty;
            }

            yield return null;

            // Indexes from zero, which assumes npcSpawnedShips was empty when this coroutine
            // began, so the first initialShipSpawns entries are the ships placed above.
            for (int i = 0; i < initialShipSpawns; i++)
            {
                MapShip ship = npcSpawnedShips[i].GetComponent<MapShip>();
                ship.gameObject.SetActive(true);
                ship.SetTarget(locations[randomEnd[i]].Transform.position);
            }
        }

        /// <summary>
        /// Ends only the two chains that were started by name; OnShipPathComplete still starts
        /// replacement spawns.
        /// </summary>
        public void StopSpawning()
        {
            stopSpawning = true;
            StopCoroutine("SpawnInitialShips");
            StopCoroutine("ShipSpawnDelay");
        }

        private void OnShipTriggerEnter()
        {
            // Rebuilds the list from scratch with every spawned ship whose combat trigger
            // currently holds something.
            shipsInRange = new List<Transform>();
            for (int i = 0; i < npcSpawnedShips.Count; i++)
            {
                TriggerObject shipTrigger = npcSpawnedShips[i].GetComponent<MapShip>().CombatTrigger;
                if (!shipTrigger.IsEmpty)
                {
                    shipsInRange.Add(npcSpawnedShips[i].transform);
                }
            }
        }

        private void OnShipTriggerEmpty()
        {
            shipsInRange = new List<Transform>();
            for (int i = 0; i < npcSpawnedShips.Count; i++)
            {
                // Same rebuild as OnShipTriggerEnter, except that destroyed or null entries are
                // skipped.
                if (npcSpawnedShips[i] == null)
                    continue;

                TriggerObject shipTrigger = npcSpawnedShips[i].GetComponent<MapShip>().CombatTrigger;
                if (!shipTrigger.IsEmpty)
                {
                    shipsInRange.Add(npcSpawnedShips[i].transform);
                }
            }
        }

        /// <summary>
        /// Finds the pool ship that owns the transform, unhooks its trigger handlers, deactivates
        /// it, returns it to the pool and starts a replacement, which the reservation check can
        /// still skip. Transforms not in the spawned list, such as the ally's, are ignored.
        /// </summary>
        private void OnShipPathComplete(Transform ship)
        {
            for (int i = 0; i < npcSpawnedShips.Count; i++)
            {
                if (ship != npcSpawnedShips[i].transform)
                    continue;

                TriggerObject shipTrigger = npcSpawnedShips[i].GetComponent<MapShip>().CombatTrigger;
                shipTrigger.OnTriggerEnterEvent -= OnShipTriggerEnter;
                shipTrigger.OnTriggerEmptyEvent -= OnShipTriggerEmpty;
                npcSpawnedShips[i].SetActive(false);
                npcDespawnedShips.Add(npcSpawnedShips[i]);
                npcSpawnedShips.RemoveAt(i);
                StartCoroutine(SpawnShip());
                OnShipTriggerEmpty();
                // Returning right after RemoveAt avoids using indices that have shifted.
                return;
            }
        }

        private void OnRegisterMapIcon(Transform iconTransform, Database.Location location, Vector2 offset)
        {
            // Only locations of the default type or settlements become spawn points; before
            // Initialise, only the list grows.
            if (location.LocationType == default(LocationType) || location.LocationType == LocationType.Settlement)
            {
                MissionMapLocation mapLocation = new MissionMapLocation();
                mapLocation.Location = location;
                mapLocation.Transform = iconTransform;
                locationsList.Add(mapLocation);
                if (initialised)
                {
                    locations = locationsList.ToArray();
                }
            }
        }

        private void MissionMapEvents_OnDespawnPersuingEnemy()
        {
            // Paired with the request handler below, so every granted pursuer should be released
            // once.
            currentPersuingShips--;
        }

        private bool MissionMapEvents_OnRequestPersuingEnemy()
        {
            // Grants a pursuit slot only while fewer than four are taken.
            if (currentPersuingShips < MAX_PERSUING_SHIPS)
            {
                currentPersuingShips++;
                return true;
            }
            return false;
        }

        private void MissionMapEvents_OnSpawnConvoyAttackers(SettlementConvoyQuest _convoyQuest)
        {
            int remainingSpawns = PlayerData.RemainingConvoySpawns;
            int spawnedCount = npcSpawnedShips.Count;
            // Works out how many spawned ships to return so the pool can hold every remaining
            // attacker. With 6 remaining, a pool of 2 and 13 spawned, four more are needed, so
            // firstToDespawn is 9 and ships 9 to 12 go back; a pool already of 6 or more returns
            // none.
            int firstToDespawn = Mathf.Max(spawnedCount - Mathf.Max(remainingSpawns - npcDespawnedShips.Count, 0), 0);

            // Runs from the end so that removing an entry leaves the lower indices valid.
            for (int i = spawnedCount - 1; i >= firstToDespawn; i--)
            {
                MapShip ship = npcSpawnedShips[i].GetComponent<MapShip>();
                TriggerObject shipTrigger = ship.CombatTrigger;
                shipTrigger.OnTriggerEnterEvent -= OnShipTriggerEnter;
                shipTrigger.OnTriggerEmptyEvent -= OnShipTriggerEmpty;
                ship.ForceDespawn();
                npcSpawnedShips[i].SetActive(false);
                npcDespawnedShips.Add(npcSpawnedShips[i]);
                npcSpawnedShips.RemoveAt(i);
                OnShipTriggerEmpty();
            }

            reservedAttackers = remainingSpawns;
            activeAttackers = 0;
            attackerFaction = _convoyQuest.EnemyFaction;
            convoyQuest = _convoyQuest;
            // Attackers appear at the delivery settlement; if it is not found, index 0 is used and
            // an error is logged.
            attackerSpawnLocation = Array.FindIndex(locations, x => x.Location.LocationID == _convoyQuest.DeliveryLocation);
            if (attackerSpawnLocation == -1)
            {
                attackerSpawnLocation = 0;
                Debug.LogError("Delivery location not found!");
            }

            StartCoroutine(SpawnAllyShip());
            StartCoroutine(attackingShipsSpawner = AttackingShipsSpawner());
        }

        /// <summary>
        /// Every 5 to 8 seconds, starts one attacker spawn while activeAttackers is below
        /// reservedAttackers, then chains itself until ClearConvoyQuest stops it.
        /// </summary>
        private IEnumerator AttackingShipsSpawner()
        {
            if (activeAttackers < reservedAttackers)
            {
                StartCoroutine(SpawnAttackingShip());
                // SpawnAttackingShip runs up to its first yield inside StartCoroutine, so the
                // count goes up after the pool ship is taken; it also goes up when the pool is
                // empty and that coroutine exits early.
                activeAttackers++;
            }
            yield return new WaitForSeconds(UnityEngine.Random.Range(5f, 8f));
            StartCoroutine(attackingShipsSpawner = AttackingShipsSpawner());
        }

        private Transform MissionMapEvents_OnRequestSettlementLocation(LocationID locationID)
        {
            // Returns the icon transform registered for the settlement, or null with an error log
            // if there is none.
            int index = Array.FindIndex(locations, x => x.Location.LocationID == locationID);
            if (index != -1)
            {
                return locations[index].Transform;
            }
            Debug.LogError("Could not find location: " + locationID.ToString() + ", returning null");
            return null;
        }

        private void MissionMapEvents_OnEnterSettlement(LocationID settlement, ShopData item2)
        {
            // Entering the delivery settlement clears the convoy first and only then reports the
            // current settlement quest's tasks as complete.
            if (convoyQuest != null && settlement == convoyQuest.DeliveryLocation)
            {
                ClearConvoyQuest();
                QuestManager.GetCurrentSettlementQuestData().QuestData.OnQuestTasksComplete();
            }
        }

        private void MissionMapEvents_OnAbandonConvoyQuest()
        {
            ClearConvoyQuest();
        }

        /// <summary>
        /// Despawns and hides the ally, tells listeners it is gone, returns the attackers to the
        /// pool, and stops the pending spawner link.
        /// </summary>
        private void ClearConvoyQuest()
        {
            allyShip.GetComponent<MapShip>().ForceDespawn();
            allyShip.SetActive(false);
            MissionMapEvents.DespawnAlly(allyShip.transform);
            DespawnConvoyAttackers();
            if (attackingShipsSpawner != null)
            {
                // The field always holds the most recently started link of the chain, so stopping
                // it ends the chain.
                StopCoroutine(attackingShipsSpawner);
            }
            convoyQuest = null;
        }

        /// <summary>
        /// Resetting both counters releases the pool ships that SpawnShip was holding back; only
        /// ships flagged AlwaysPersue are returned, and the loop runs backwards because entries are
        /// removed.
        /// </summary>
        private void DespawnConvoyAttackers()
        {
            reservedAttackers = 0;
            activeAttackers = 0;
            for (int i = npcSpawnedShips.Count - 1; i >= 0; i--)
            {
                MapShip ship = npcSpawnedShips[i].GetComponent<MapShip>();
                if (!ship.AlwaysPersue)
                    continue;

                TriggerObject shipTrigger = ship.CombatTrigger;
                shipTrigger.OnTriggerEnterEvent -= OnShipTriggerEnter;
                shipTrigger.OnTriggerEmptyEvent -= OnShipTriggerEmpty;
                ship.ForceDespawn();
                npcSpawnedShips[i].SetActive(false);
                npcDespawnedShips.Add(npcSpawnedShips[i]);
                npcSpawnedShips.RemoveAt(i);
                OnShipTriggerEmpty();
            }
        }
    }
}
