/*
 * Drives a map ship on top of MapCharacter's navigation: an enemy, an ally or the tutorial ship.
 * SpawnShip builds the mesh and decides, from AlwaysPersue or the faction's relation, whether the
 * ship may pursue the player. The pursue trigger then switches the agent between chasing a point
 * 40 units ahead of the player and resuming its route to endPoint. Reaching the stopping distance
 * turns the colliders off and plays the spawn animation backwards; after that animation's
 * duration, DelayPathComplete returns the mesh to the ship pool. Ally ships steer toward the
 * player every frame, and the tutorial ship skips deactivation, despawn and pause handling.
 */
using UnityEngine;
using WelbeVel.Quests;
using static Database;
using WelbeVel;
using WelbeVel.Utility;
using DG.Tweening;

namespace MissionMap
{
    public class MapShip : MapCharacter
    {
        public EnemyShipData ShipData;

        public DOTweenAnimation ShipSpawnAnim;
        /// <summary>
        /// This field is never read or written in the shown code.
        /// </summary>
        private bool animComplete = false;
        private Collider[] colliders;

        [SerializeField]
        private TriggerObject persueTrigger;

        private const string COLLISION_LAYER = "MapEnemy";
        /// <summary>
        /// Resolved in Awake and passed to SpawnMesh, which puts the spawned mesh on this layer.
        /// </summary>
        private int collisionLayerIndex;
        public TriggerObject CombatTrigger;

        [SerializeField]
        private SpriteRenderer persueIcon;

        private Transform persueIconTransform;
        private Transform playerTransform;

        public bool AlwaysPersue;
        public bool IsTutorialShip;
        public float persueSpeed = 100;
        public float persueRotation = 30;
        private Color persueColor = new Color(1f, 0f, 0f, 1f);
        /// <summary>
        /// Half-transparent color shown while the ship may pursue but is not chasing. persueColor
        /// replaces it during a chase.
        /// </summary>
        private Color idleColor = new Color(1f, 0.644f, 0f, 0.5f);

        /// <summary>
        /// Starting at infinity makes Time.time minus the value negative infinity. The idle and
        /// pursuit time checks in Update can therefore never pass before SpawnShip or
        /// OnPersueTriggerEnter sets a real time.
        /// </summary>
        private float spawnTime = float.PositiveInfinity;
        private float persueStartTime = float.PositiveInfinity;

        private bool pathCoroutineStarted;
        private float animDuration;

        private bool allyShip = false;

        /// <summary>
        /// Stopping distances that SetAlly applies to the agent, overriding the value of 40 that
        /// MapCharacter.Awake sets (the square root of 1600).
        /// </summary>
        public const float StoppingDistanceAlly = 125f;
        public const float StoppingDistanceEnemy = 15f;

        private bool shipIdle = false;
        private bool canPersue = false;
        /// <summary>
        /// In seconds, compared against Time.time. A chase that starts at time 10 ends at the first
        /// frame after 13.5.
        /// </summary>
        private const float MAX_PERSUIT_TIME = 3.5f;
        private bool inPersuit = false;
        /// <summary>
        /// Seconds after spawn during which a pursuing ship ignores the pursue trigger.
        /// </summary>
        private const float SPAWN_IDLE_TIME = 5f;
        private bool disablePersuit = false;

        protected override void Awake()
        {
            collisionLayerIndex = LayerMask.NameToLayer(COLLISION_LAYER);

            base.Awake();

            // Only colliders that exist under the ship at Awake are cached. SetShipActive toggles
            // exactly this set.
            colliders   = GetComponentsInChildren<Collider>();
            persueIconTransform = persueIcon.transform;
            // The end of the spawn animation turns the colliders on (the scene wired it in the inspector).
            ShipSpawnAnim.onComplete.AddListener(() => SetShipActive(true));

            // Non-tutorial ships start with their colliders off and become hittable only when the
            // spawn animation completes.
            if (!IsTutorialShip)
                SetShipActive(false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // The escape event ends an active chase through the same handler that the pursuit
            // timeout in Update calls.
            MissionMapEvents.OnEscapePersuitCombat += MissionMapEvents_OnEscapePersuitCombat;
        }

        protected override void OnDisable() {
            base.OnDisable();

            // A pooled or re-enabled ship always comes back as an enemy until SetAlly is called
            // again.
            allyShip = false;
            MissionMapEvents.OnEscapePersuitCombat -= MissionMapEvents_OnEscapePersuitCombat;
        }

        protected override void Start()
        {
            base.Start();

            playerTransform = MissionMapEvents.RequestPlayer();
            if (playerTransform == null)
                Debug.LogError("Could not find player!");
        }

        /// <summary>
        /// An ally moves at persueSpeed (100 by default) and stops 125 from its target. An enemy
        /// uses AgentSpeed and stops at 15.
        /// </summary>
        public void SetAlly(bool isAlly)
        {
            allyShip = isAlly;
            navAgent.speed = isAlly ? persueSpeed : AgentSpeed;
            navAgent.stoppingDistance = isAlly ? StoppingDistanceAlly : StoppingDistanceEnemy;
        }

        protected override void Update()
        {
            // Ally ships bypass the base Update, so they never run the stopping-distance or
            // path-complete checks or the pause early-return. Instead they re-target the player
            // every frame.
            if (!allyShip)
                base.Update();
            else
            {
                navAgent.SetDestination(playerTransform.position);
                Navigation();
                navAgent.transform.localPosition = Vector3.zero;
            }

            // Persue icon
            persueIconTransform.eulerAngles = new Vector3(90f, 0f, 0f);

            // While in persuit, chase a point ahead of the player
            if (inPersuit)
            {
                // Re-targets every frame so the ship keeps aiming 40 units ahead of the moving
                // player.
                navAgent.SetDestination(playerTransform.position + playerTransform.forward * 40f);
                // AlwaysPersue chases never time out here, because their start time stays at
                // infinity.
                if (Time.time - persueStartTime > MAX_PERSUIT_TIME)
                    MissionMapEvents_OnEscapePersuitCombat(); // After a while, end combat
            }

            // While shipIdle is set, OnPersueTriggerEnter ignores the trigger, so a player who
            // entered during the idle window would otherwise be missed. This one-time check starts
            // the chase if the player is already inside.
            if (shipIdle && Time.time - spawnTime > SPAWN_IDLE_TIME)
            {
                shipIdle = false;

                for (int i = persueTrigger.Collisions.Count - 1; i >= 0; i--)
                {
                    // Matches on the root transform, so a collider on any child of the player
                    // counts.
                    if (persueTrigger.Collisions[i].Transform.root == playerTransform)
                    {
                        OnPersueTriggerEnter();
                        break;
                    }
                }
            }
        }

        //On inherted method from MapCharacter
        public override void OnWithinStoppingDistance()
        {
            // A chasing ship's destination sits near the player, so reaching it must not despawn
            // the ship.
            if (IsTutorialShip || inPersuit)
                return;

            // Marking the ship idle also blocks pursuit triggers while it despawns.
            shipIdle = true;

            persueIcon.enabled = false;

            SetShipActive(false);

            // Tells the map that the pursuing enemy is gone, once, by clearing canPersue.
            if (canPersue)
            {
                MissionMapEvents.DespawnPersuingEnemy();
                canPersue = false;
            }

            MissionMapEvents.ShipBecameInactive(transform);

            ShipSpawnAnim.DOPlayBackwards();

            // Base Update calls this every frame while the ship is inside the stopping distance,
            // so this guard keeps the despawn coroutine from starting more than once.
            if (!pathCoroutineStarted)
            {
                animDuration = ShipSpawnAnim.duration;
                StartCoroutine("DelayPathComplete");
            }
        }

        public void SetShipActive(bool active)
        {
            // The tutorial ship can never be switched off.
            if (!active && IsTutorialShip)
            {
                return;
            }

            for (int i = 0; i < colliders.Length; i++)
            {
                // Ally ships keep their colliders disabled even when active.
                colliders[i].enabled = !allyShip && active;
            }

            if (active)
                MissionMapEvents.ShipBecameActive(transform);
        }

        public void SpawnShip()
        {
            // The ship type's name is the ID passed to SpawnMesh, and DelayPathComplete and
            // ForceDespawn use the same name to return the mesh to the ship pool.
            SpawnMesh(ShipData.ShipType.ToString(), collisionLayerIndex, ShipData.Faction);

            RelationType relation = NationsManager.GetRelationshipType(NationsManager.GetAffinity(ShipData.Faction, 0.5f));
            // A ship may pursue if AlwaysPersue is set, or if its faction is at war and
            // RequestPersuingEnemy returns true.
            if (AlwaysPersue || (relation == RelationType.AtWarWith && MissionMapEvents.RequestPersuingEnemy()))
            {
                persueIcon.enabled = true;
                persueIcon.color = idleColor;
                if (!AlwaysPersue)
                {
                    // Plain assignment replaces any handler from an earlier spawn, so respawning a
                    // pooled ship never stacks callbacks.
                    persueTrigger.OnTriggerEnterEvent = OnPersueTriggerEnter;
                    persueTrigger.OnTriggerEmptyEvent = OnPersueTriggerExit;
                }
                // Ordinary pursuers first wait SPAWN_IDLE_TIME. AlwaysPersue ships start chasing
                // immediately through the fake trigger below.
                shipIdle = !AlwaysPersue;
                spawnTime = Time.time;
                canPersue = true;
            }
            else
            {
                persueIcon.enabled = false;
                persueTrigger.OnTriggerEnterEvent = null;
                persueTrigger.OnTriggerEmptyEvent = null;
                canPersue = false;
            }

            // Clears the previous life's chase state so that a pooled ship can pursue again.
            disablePersuit = false;
            inPersuit = false;

            if (AlwaysPersue)
                OnPersueTriggerEnter(); // Fake trigger
        }

        public void ForceScale()
        {
            // Cancels any pending despawn by the string name it was started with, then grows the
            // mesh parent to 2.5 over half a second.
            StopCoroutine("DelayPathComplete");
            pathCoroutineStarted = false;
            MeshParent.DOScale(2.5f, .5f);
        }

        public void PlaySpawnAnimation()
        {
            if (IsTutorialShip)
                return;

            // Rewinds first so the animation always replays from its start.
            ShipSpawnAnim.DORewind();
            ShipSpawnAnim.DOPlayForward();
        }

        public void SkipSpawnAnimation()
        {
            if (IsTutorialShip)
                return;

            ShipSpawnAnim.DOComplete();
        }

        public void PlayDespawnAnimation()
        {
        }

        private void InstantiateNewShip()
        {

        }

        /// <summary>
        /// Counts down animDuration by frame delta time, so the mesh is pooled only once the
        /// reversed spawn animation has had time to finish.
        /// </summary>
        private System.Collections.IEnumerator DelayPathComplete()
        {
            pathCoroutineStarted = true;
            float remainingTime = animDuration;

            while(remainingTime > 0.0f)
            {
                yield return null;
                remainingTime -= Time.deltaTime;
            }

            if (!IsTutorialShip)
            {
                // After the wait, non-tutorial ships stop the agent, send the mesh back to the
                // pool and report the path as complete.
                navAgent.Stop();

                MissionMapEvents.SendToShipPool(shipMesh, ShipData.ShipType.ToString());

                MissionMapEvents.ShipPathComplete(transform);
            }

            pathCoroutineStarted = false;
        }

        public void ForceDespawn()
        {
            if(shipMesh != null && ShipData != null)
            {
                // Pools the mesh only when both the mesh and the ship data exist, and clears the
                // coroutine flag in either case.
                MissionMapEvents.SendToShipPool(shipMesh, ShipData.ShipType.ToString());
            }
            pathCoroutineStarted = false;
        }

        protected override void OnMapPaused(bool _paused)
        {
            if (IsTutorialShip)
                return;

            // Base handler runs first because it updates paused, which the branch below reads.
            base.OnMapPaused(_paused);

            if (paused)
            {
                ShipSpawnAnim.DOPause();
            }
            else
            {
                ShipSpawnAnim.DOPlay();
            }
        }

        protected void OnPersueTriggerEnter()
        {
            // Ignored after an escape (disablePersuit) and during the post-spawn or despawn idle
            // window.
            if (disablePersuit || shipIdle)
                return;

            persueIcon.color = persueColor;
            navAgent.speed = persueSpeed;
            navAgent.angularSpeed = persueRotation;

            // Set path to preset persuit offset ahead of player
            if (playerTransform != null && gameObject.activeSelf)
                navAgent.SetDestination(playerTransform.position + playerTransform.forward * 40f);

            if (AlwaysPersue)
            {
                // AlwaysPersue chases use the persistent event and an infinite start time, so the
                // Update timeout never ends them.
                MissionMapEvents.EnemyPersuePersistant(_transform); // All other ships can be attacked too
                persueStartTime = float.PositiveInfinity;
            }
            else
            {
                MissionMapEvents.EnemyPersue(_transform);     // Notify only when OnPersueTriggerEnter was intentional
                // Ordinary chases record their start time for the MAX_PERSUIT_TIME check in
                // Update.
                persueStartTime = Time.time;
            }

            inPersuit = true;
        }

        protected void OnPersueTriggerExit()
        {
            // Only an ordinary, active, enabled chase can end here.
            if (AlwaysPersue || disablePersuit || shipIdle || !gameObject.activeSelf || !inPersuit)
                return;

            persueIcon.color = idleColor;
            navAgent.speed = AgentSpeed;
            navAgent.angularSpeed = AgentAngularSpeed;

            // Restores the normal agent speeds and resumes the route to endPoint, the end point
            // recorded by SetTarget or MoveToRandomPointOnPath.
            navAgent.SetDestination(endPoint);

            MissionMapEvents.EnemyPassive(_transform);

            inPersuit = false;
        }

        private void MissionMapEvents_OnEscapePersuitCombat()
        {
            // Past this guard inPersuit is true, so disablePersuit always becomes true below. That
            // blocks any further chase until the next SpawnShip clears it.
            if (AlwaysPersue || !canPersue || !inPersuit)
                return;

            bool currentlyInPersuit = inPersuit;
            OnPersueTriggerExit();
            disablePersuit = currentlyInPersuit;
            persueIcon.enabled = false;
        }
    }
}
