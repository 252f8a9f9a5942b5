/*
 * The player's ship on the mission map turns touch, drag and release events from MissionMapEvents
 * into movement targets. Raycasts against the enemy and water layers decide whether a touch locks
 * onto an enemy, locks onto the nearest selectable map location, pans the camera or moves the ship
 * to a navmesh point. Each frame Update re-aims at a locked enemy, advances the combat countdown
 * and redraws the path line and target sprite. Combat starts once a locked, pursuing or persistent
 * enemy stays in range for COMBAT_TIMER_DURATION seconds, and the ship's pose is first saved to
 * PlayerData so Awake can restore it. Handlers are subscribed in OnEnable and removed in
 * OnDisable, and the location array is rebuilt from icon register and remove events.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

using static Database;
using WelbeVel.Audio;
using System.Collections;
using WelbeVel;
using WelbeVel.UI;
using WelbeVel.Hub;

namespace MissionMap
{
	public class PlayerMapShip : MapCharacter
	{	
		/// <summary>
		/// Each subscription here is matched by a removal in OnDisable, so a disabled ship gets no
		/// input or pursuit events.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();
			MissionMapEvents.OnMapDrag += UpdatePosition;
			MissionMapEvents.OnMapTouch += MapTouched;
			MissionMapEvents.OnMapRelease += MapReleased;			
			MissionMapEvents.OnRequestPlayer += OnRequestPlayer;
			MissionMapEvents.OnShipBecameInactive += OnShipEnteringDestination;
			MissionMapEvents.OnRegisterMapIcon += OnRegisterMapIcon;
			MissionMapEvents.OnRemoveMapIcon += OnRemoveMapIcon;
			MissionMapEvents.OnPortClicked += OnPortClicked;
			MissionMapEvents.OnCameraZoom += OnCameraZoom;
			MissionMapEvents.OnEnemyPersue += MissionMapEvents_OnEnemyPersue;
			MissionMapEvents.OnEnemyPersuePersistant += MissionMapEvents_OnEnemyPersuePersistant;
			MissionMapEvents.OnEnemyPassive += MissionMapEvents_OnEnemyPassive;
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			MissionMapEvents.OnMapDrag -= UpdatePosition;
			MissionMapEvents.OnMapTouch -= MapTouched;
			MissionMapEvents.OnMapRelease -= MapReleased;			
			MissionMapEvents.OnRequestPlayer -= OnRequestPlayer;
			MissionMapEvents.OnShipBecameInactive -= OnShipEnteringDestination;
			MissionMapEvents.OnRegisterMapIcon -= OnRegisterMapIcon;
			MissionMapEvents.OnRemoveMapIcon -= OnRemoveMapIcon;
			MissionMapEvents.OnPortClicked -= OnPortClicked;
			MissionMapEvents.OnCameraZoom -= OnCameraZoom;
			MissionMapEvents.OnEnemyPersue -= MissionMapEvents_OnEnemyPersue;
			MissionMapEvents.OnEnemyPersuePersistant -= MissionMapEvents_OnEnemyPersuePersistant;
			MissionMapEvents.OnEnemyPassive -= MissionMapEvents_OnEnemyPassive;
		}

		public ShipType ShipType;

		public Texture lineTexture;
		public Texture lineEnemyTexture;

		public Transform DefaultLocation;
		public AudioClip EnemyAttackSound;

		private Transform lockedTransform;
		private bool lockedTarget = false;
		private TargetType targetType;
		private Camera mapCamera;
		private LineRenderer lineRenderer;
		private Vector3[] pathPoints;
		private bool drawingPath = false;
		[SerializeField]
		private SpriteRenderer targetSprite;
		[SerializeField]
		private Transform playerMarker;
		private TriggerObject playerTrigger;

		/// <summary>
		/// Distance constants are stored squared so they compare directly with
		/// Vector3.SqrMagnitude; COMBAT_RANGE is 4900, a 70-unit radius, and PERSUE_COMBAT_RANGE is
		/// 11025, a 105-unit radius.
		/// </summary>
		const float COMBAT_RANGE = 70.0f * 70.0f;
		const float PERSUE_COMBAT_RANGE = 105.0f * 105.0f;
		const float COMBAT_TIMER_DURATION = 1.75f;
		const float VISUAL_PATH_SMOOTHNESS = 1.0f;
		const float SHIP_CLICK_DISTANCE = 60.0f * 60.0f;
		const float LOCATION_TOUCH_DISTANCE = 60.0f * 60.0f;
		const string COLLISION_LAYER = "MapShip";

		private int collisionLayerIndex;
		private int touchCount;
		private bool initiatingCombat = false;
		private float initiateCombatTime;
		private Transform combatTarget;

		private MapLocation[] mapLocations;
		private List<GenericTarget> additionalTargets;

		/// <summary>
		/// These min/max pairs are interpolated by the zoom value in OnCameraZoom; PATH_TILING_MAX
		/// is below PATH_TILING_MIN, so tiling shrinks as zoom grows.
		/// </summary>
		const float WIDTH_MIN = 1.0f;
		const float WIDTH_MAX = 3.0f;

		const float PATH_TILING_MIN = 0.2f;
		const float PATH_TILING_MAX = 0.06f;

		const float TARGET_SCALE_MIN = 10.0f;
		const float TARGET_SCALE_MAX = 30.0f;

		public enum TargetType
		{
			Enemy,
			Location,
		}

		public LayerMask WaterLayer;
		public LayerMask EnemyLayer;

		/// <summary>
		/// Restores the saved map pose when PlayerData holds one, else uses DefaultLocation, then
		/// forces the height to DefaultLocation's y either way.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			navAgent.enabled = false;
			collisionLayerIndex = LayerMask.NameToLayer(COLLISION_LAYER);
			if (PlayerData.LocationSet.Property)
			{
				_transform.position = PlayerData.MapLocation;
				_transform.eulerAngles = PlayerData.MapRotation;
			}
			else
			{
				_transform.position = DefaultLocation.position;
				_transform.rotation = DefaultLocation.rotation;
			}
			_transform.position = new Vector3(_transform.position.x, DefaultLocation.position.y, _transform.position.z);
			// targetPos starts at the ship's own position, which DrawPath treats as no visible
			// destination while paused.
			targetPos = _transform.position;
			dragStarted = false;
			drawingPath = false;
			initiatingCombat = false;
			lineRenderer = GetComponentInChildren<LineRenderer>();
			targetSprite.enabled = false;
			// The target sprite and player marker are detached so they keep world positions;
			// LateUpdate then moves only the marker's x and z to follow the ship.
			targetSprite.transform.SetParent(null);
			playerMarker.SetParent(null);
			playerMarker.gameObject.SetActive(true);
			playerMarker.eulerAngles = new Vector3(playerMarker.eulerAngles.x, -0.0f, playerMarker.eulerAngles.z);
			lineRenderer.startWidth = lineRenderer.endWidth = 1.5f;
			mapCamera = Camera.main;
			playerTrigger = GetComponentInChildren<TriggerObject>();
			// mapLocations starts empty and is filled only by OnRegisterMapIcon, so no location
			// can be picked until icons register.
			mapLocations = new MapLocation[0];
			touchCount = 0;
			SpawnMesh(Account.Instance.CurrentShipId.Property, collisionLayerIndex, FactionType.None);
		}

		private List<Transform> oldCombatTargets = new List<Transform>();

		List<MapLocation> mapLocationsList = new List<MapLocation>();

		/// <summary>
		/// While paused, a locked enemy is still followed and the path redrawn, but UpdateCombat is
		/// skipped, so no countdown starts or advances.
		/// </summary>
		protected override void Update()
		{
			if (paused)
			{
				if (lockedTarget && targetType == TargetType.Enemy)
				{
					SetMapTarget(lockedTransform.position);
				}
				base.Update();
				DrawPath();
				return;
			}
			if (lockedTarget && targetType == TargetType.Enemy)
			{
				SetMapTarget(lockedTransform.position);
			}
			base.Update();
			UpdateCombat();
			DrawPath();
		}

		/// <summary>
		/// Runs after Update so the marker uses this frame's ship position while keeping its own
		/// height.
		/// </summary>
		void LateUpdate()
		{
			playerMarker.position = new Vector3(_transform.position.x, playerMarker.position.y, _transform.position.z);
		}


		private void MapTouched(Vector3 touchPos)
		{
			CameraTarget camTarget = MissionMapEvents.RequestCameraTargetType();
			if (camTarget == CameraTarget.MoveToTarget)
				return;

			// A single touch resets the counter to 1 and each extra finger raises it; dragStarted
			// becomes true once more than one touch is counted, which keeps MapReleased from
			// treating the release as a tap.
			if (Input.touchCount <= 1)
			{
				touchCount = 1;
			}
			else
			{
				touchCount = touchCount + 1;
			}
			dragStarted = !(touchCount <= 1);
			Ray mapRay = mapCamera.ScreenPointToRay(touchPos);
			RaycastHit mapHit;
			// Enemies are tested before water, so touching an enemy locks it even when water lies
			// under it; these rays reach 1000 units.
			if (Physics.Raycast(mapRay, out mapHit, 1000, EnemyLayer))
			{
				SetEnemyTarget(mapHit.transform);
			}
			else if (Physics.Raycast(mapRay, out mapHit, 1000, WaterLayer))
			{
				// A touch within 60 units of the ship only sets touchStartedOnPlayer; MapReleased
				// and UpdatePosition decide what it means.
				if (Vector3.SqrMagnitude(mapHit.point - _transform.position) < SHIP_CLICK_DISTANCE)
				{
					touchStartedOnPlayer = true;
					return;
				}

				// Nearest selectable location by squared distance, with locationIndex left at -1
				// if none is selectable; for example squared distances 4000 and 2500 pick the
				// second, and 2500 is under 3600, so it becomes the locked target.
				float minDistance = float.PositiveInfinity;
				float thisDistance;
				int locationIndex = -1;
				for (int i = 0; i < mapLocations.Length; i++)
				{
					if (!mapLocations[i].Selectable)
						continue;
					thisDistance = Vector3.SqrMagnitude(mapLocations[i].transform.position - mapHit.point);
					if (minDistance > thisDistance)
					{
						minDistance = thisDistance;
						locationIndex = i;
					}
				}
				if (locationIndex != -1 && minDistance < LOCATION_TOUCH_DISTANCE)
				{
					SetLocationTarget(locationIndex);
					return;
				}
			}

		}

		/// <summary>
		/// shopData goes to every IMenuData component on the menu's rect only when data, menu and
		/// rect all exist; the menu is opened in every case.
		/// </summary>
		protected MenuInfo OpenMenu(string menuName, ShopData shopData)
		{
			if (shopData != null)
			{
				MenuInfo menu = MenuManager.Instance.GetMenuInfo(menuName);
				if (menu != null && menu.MenuRect != null)
				{
					var databaseMenus = menu.MenuRect.GetComponents<IMenuData>();
					foreach (IMenuData data in databaseMenus)
					{
						data.MenuData = shopData;
					}
				}
			}

			return MenuManager.Instance.OpenMenu(menuName, true, true);
		}

		/// <summary>
		/// Handles a release in two ways: a tap that began and ended on the ship, or a tap
		/// elsewhere that may set a move destination.
		/// </summary>
		private void MapReleased(Vector3 releasePos)
		{
			CameraTarget camTarget = MissionMapEvents.RequestCameraTargetType();
			if (camTarget == CameraTarget.MoveToTarget)
				return;

			touchCount--;
			drawingPath = false;
			Ray mapRay = mapCamera.ScreenPointToRay(releasePos);
			RaycastHit mapHit;
			if (Physics.Raycast(mapRay, out mapHit, float.PositiveInfinity, WaterLayer))
			{
				// When the touch began and ended within 60 units of the ship: without a drag, a
				// selectable location within 60 units of the release point is entered; with a Free
				// camera any enemy lock is cleared; PlayerClicked fires either way.
				if (touchStartedOnPlayer && Vector3.SqrMagnitude(mapHit.point - _transform.position) < SHIP_CLICK_DISTANCE)
				{
					if (!dragStarted)
					{

						float minDistance = float.PositiveInfinity;
						float thisDistance;
						int locationIndex = -1;
						for (int i = 0; i < mapLocations.Length; i++)
						{
							if (!mapLocations[i].Selectable)
								continue;
							thisDistance = Vector3.SqrMagnitude(mapLocations[i].transform.position - mapHit.point);
							if (minDistance > thisDistance)
							{
								minDistance = thisDistance;
								locationIndex = i;
							}
						}

						//If player drops ship on location, enter it
						if (locationIndex != -1 && Vector3.SqrMagnitude(mapHit.point - mapLocations[locationIndex].transform.position) < SHIP_CLICK_DISTANCE)
						{
							// Treasure locations store their ID in PlayerData before the enter
							// event, settlement mission locations enter themselves, and others
							// open a menu by LocationType, with types other than Hub and
							// Settlement doing nothing.
							if (mapLocations[locationIndex] is MapTreasure)
							{
								var treasure = mapLocations[locationIndex] as MapTreasure;
								PlayerData.CurrentTreasureID = treasure.TreasureID;
								MissionMapEvents.EnterTreasureLocation();
							}
							else
							{
								SettlementMissionMapLocation settlementLocation = mapLocations[locationIndex] as SettlementMissionMapLocation;
								if (settlementLocation != null)
								{
									settlementLocation.ForceEnterLocation();
								}
								else
								{
									switch (mapLocations[locationIndex].LocationType)
									{
										case LocationType.Hub:
											{
												OpenMenu("ShopMenu", mapLocations[locationIndex].ShopData);
												MissionMapEvents.EnterHub();
												break;
											}
										case LocationType.Settlement:
											{
												OpenMenu("SettlementFrame", mapLocations[locationIndex].ShopData);
												MissionMapEvents.EnterSettlement(mapLocations[locationIndex].LocationID, mapLocations[locationIndex].ShopData);
												break;
											}
									}
								}

							}
						}
					}
					touchStartedOnPlayer = false;
					if (camTarget == CameraTarget.Free)
					{
						SetEnemyTarget();
					}
					MissionMapEvents.PlayerClicked();
				}
				else if (!dragStarted)
				{
					float minDistance = float.PositiveInfinity;
					float thisDistance;
					int locationIndex = -1;
					for (int i = 0; i < mapLocations.Length; i++)
					{
						if (!mapLocations[i].Selectable)
							continue;
						thisDistance = Vector3.SqrMagnitude(mapLocations[i].transform.position - mapHit.point);
						if (minDistance > thisDistance)
						{
							minDistance = thisDistance;
							locationIndex = i;
						}
					}

					// A tap moves the ship only when no selectable location is within 60 units,
					// the ray hits no enemy, the point samples onto the navmesh within 1000 units,
					// and the squared distance to it exceeds MIN_DESTINATION_DISTANCE.
					if (locationIndex == -1 || Vector3.SqrMagnitude(mapHit.point - mapLocations[locationIndex].transform.position) > SHIP_CLICK_DISTANCE)
					{
						NavMeshHit destinationHit;
						if (!Physics.Raycast(mapRay, float.PositiveInfinity, EnemyLayer) && NavMesh.SamplePosition(mapHit.point, out destinationHit, 1000.0f, NavMesh.AllAreas) && (Vector3.SqrMagnitude(destinationHit.position - _transform.position) > MIN_DESTINATION_DISTANCE))
						{
							NavAgentSetActive(true);
							if (lockedTarget)
							{
								SetTargetsNull();
							}
							SetMapTarget(destinationHit.position);
						}
					}
				}
			}
			// Reset on every release past the camera check, even when the ray misses water.
			touchStartedOnPlayer = false;
		}
		protected bool touchStartedOnPlayer;
		protected bool dragStarted;
		/// <summary>
		/// Drag begins path drawing only when the finger is within 60 units of the ship and, with a
		/// Free camera, the touch also started on the ship; otherwise the drag pans the camera.
		/// While drawing, the destination follows the finger each call.
		/// </summary>
		private void UpdatePosition(Vector3 dragPosition, Vector3 dragDelta)
		{
			CameraTarget camTarget = MissionMapEvents.RequestCameraTargetType();
			if (camTarget == CameraTarget.MoveToTarget)
				return;

			Ray mapRay = mapCamera.ScreenPointToRay(dragPosition);
			dragStarted = true;
			RaycastHit mapHit;
			// Enemies count only once drawing has begun, so panning the camera across an enemy
			// does not lock it.
			if (drawingPath && Physics.Raycast(mapRay, out mapHit, float.PositiveInfinity, EnemyLayer))
			{
				SetEnemyTarget(mapHit.transform);
			}
			else if (Physics.Raycast(mapRay, out mapHit, float.PositiveInfinity, WaterLayer))
			{
				if (!drawingPath)
				{
					if (Vector3.SqrMagnitude(mapHit.point - _transform.position) > SHIP_CLICK_DISTANCE)
					{
						MissionMapEvents.CameraDrag(dragPosition, dragDelta);
						return;
					}
					if (camTarget == CameraTarget.Free && !touchStartedOnPlayer)
					{
						MissionMapEvents.CameraDrag(dragPosition, dragDelta);
						return;
					}
					drawingPath = true;
				}

				float minDistance = float.PositiveInfinity;
				float thisDistance;
				int locationIndex = -1;
				for (int i = 0; i < mapLocations.Length; i++)
				{
					if (!mapLocations[i].Selectable)
						continue;
					thisDistance = Vector3.SqrMagnitude(mapLocations[i].transform.position - mapHit.point);
					if (minDistance > thisDistance)
					{
						minDistance = thisDistance;
						locationIndex = i;
					}
				}

				// Dragging within 60 units of a selectable location snaps the target to it instead
				// of a navmesh point.
				if (locationIndex != -1 && minDistance < LOCATION_TOUCH_DISTANCE)
				{
					SetLocationTarget(locationIndex);
					return;
				}
				NavMeshHit destinationHit;
				if (NavMesh.SamplePosition(mapHit.point, out destinationHit, 1000.0f, NavMesh.AllAreas) && Vector3.SqrMagnitude(destinationHit.position - _transform.position) > MIN_DESTINATION_DISTANCE)
				{
					NavAgentSetActive(true);
					if (lockedTarget)
					{
						SetTargetsNull();
					}
					SetMapTarget(destinationHit.position);
				}
			}
		}



		/// <summary>
		/// Recomputes the navmesh path every frame from the ship to targetPos, or hides the line
		/// and sprite when no target is set.
		/// </summary>
		private void DrawPath()
		{
			if (!targetSet)
			{
				targetSprite.enabled = false;
				lineRenderer.enabled = false;
				return;
			}

			path = new NavMeshPath();
			NavMesh.CalculatePath(_transform.position, targetPos, NavMesh.AllAreas, path);
			// pathPoints is the ship followed by each corner: three corners give four points; with
			// no corners it is two points, the ship at its own height and targetPos.
			pathPoints = new Vector3[Mathf.Max(path.corners.Length + 1, 2)];
			pathPoints[0] = new Vector3(_transform.position.x, path.corners.Length > 0 ? path.corners[0].y : _transform.position.y, _transform.position.z);
			if (path.corners.Length == 0)
			{
				pathPoints[1] = targetPos;
			}
			else
			{
				for (int i = 0; i < path.corners.Length; i++)
				{
					pathPoints[i + 1] = path.corners[i];
				}
			}
			lineRenderer.positionCount = pathPoints.Length;
			for (int i = 0; i < pathPoints.Length; i++)
			{
				// Points are written in reverse, so line index 0 is the destination and the last
				// index the ship, each raised 0.75 units.
				lineRenderer.SetPosition(pathPoints.Length - (i + 1), new Vector3(pathPoints[i].x, pathPoints[i].y + 0.75F, pathPoints[i].z));
			}
			// && binds before ||, so this reads (points exist and paused) or the agent wants to
			// move; the sprite is placed at the path's end.
			if (pathPoints.Length > 0 && paused || navAgent.desiredVelocity != Vector3.zero)
			{
				targetSprite.transform.position = pathPoints[pathPoints.Length - 1];
				targetSprite.enabled = true;
				lineRenderer.enabled = true;
			}
			else
			{
				targetSprite.enabled = false;
				lineRenderer.enabled = false;
			}
			// While paused, a target exactly at the ship's position hides both again.
			if (paused)
			{
				if (targetPos == _transform.position)
				{
					targetSprite.enabled = false;
					lineRenderer.enabled = false;
				}
			}
		}

		bool enemyAttackDelay;

		IEnumerator EnemyAttackDelay()
		{
			enemyAttackDelay = true;
			yield return new WaitForSeconds(5.0f);
			enemyAttackDelay = false;
		}

		/// <summary>
		/// Plays at most once per five seconds, because the coroutine holds enemyAttackDelay true
		/// until its wait ends.
		/// </summary>
		private void PlayEnemyAttackSound()
		{
			if (!enemyAttackDelay)
			{
				AudioManager.Instance.PlayOneShot(EnemyAttackSound, 1.5f, SoundType.FX, 1.0f);
				StartCoroutine(EnemyAttackDelay());
			}
		}

		bool inPersuit = false;

		bool persutCombatInitiated = false;
		bool persistantCombatInitiated = false;

		/// <summary>
		/// With no countdown running, pursuit collisions within 105 units start one, else a locked
		/// enemy within 70 units does; the first match wins. During a countdown, leaving range
		/// cancels it and staying past 1.75 seconds starts combat.
		/// </summary>
		void UpdateCombat()
		{
			if (!initiatingCombat)
			{
				if (inPersuit)
				{
					for (int i = 0; i < playerTrigger.Collisions.Count; i++)
					{
						// For each collision, persistent enemies are checked before pursuing ones;
						// only a persistent match plays the attack sound and sets
						// persistantCombatInitiated, which StartCombat reads.
						for (int j = persistantEnemies.Count - 1; j >= 0; j--)
						{
							if (playerTrigger.Collisions[i].Transform.root == persistantEnemies[j] && Vector3.SqrMagnitude(_transform.position - playerTrigger.Collisions[i].Transform.position) < PERSUE_COMBAT_RANGE)
							{
								initiatingCombat = true;
								PlayEnemyAttackSound();
								initiateCombatTime = Time.time;
								combatTarget = persistantEnemies[j];
								persutCombatInitiated = persistantCombatInitiated = true;
								return;
							}
						}
						persistantCombatInitiated = false;
						
						for (int j = persuingEnemies.Count - 1; j >= 0; j--)
						{
							if (playerTrigger.Collisions[i].Transform.root == persuingEnemies[j] && Vector3.SqrMagnitude(_transform.position - playerTrigger.Collisions[i].Transform.position) < PERSUE_COMBAT_RANGE)
							{
								initiatingCombat = true;
								initiateCombatTime = Time.time;
								combatTarget = persuingEnemies[j];
								persutCombatInitiated = true;
								return;
							}
						}
					}
					
					persutCombatInitiated = false;
				}

				if (!lockedTarget || lockedTransform == null || targetType != TargetType.Enemy)
					return;

				for (int i = 0; i < playerTrigger.Collisions.Count; i++)
				{
					if (playerTrigger.Collisions[i].Transform.root == lockedTransform.root && Vector3.SqrMagnitude(_transform.position - playerTrigger.Collisions[i].Transform.position) < COMBAT_RANGE)
					{
						initiatingCombat = true;
						initiateCombatTime = Time.time;
						combatTarget = lockedTransform;
					}
				}
			}
			else
			{
				// Pursuit countdowns cancel only on distance, while locked ones also cancel if the
				// lock moves to another transform; the timer sent is elapsed time over duration
				// clamped to 0..1, so 0.875 seconds gives 0.5.
				if (persutCombatInitiated)
				{
					MissionMapEvents.UpdateCombatTimer(Mathf.Clamp01((Time.time - initiateCombatTime) / COMBAT_TIMER_DURATION));
					if (Vector3.SqrMagnitude(_transform.position - combatTarget.position) > PERSUE_COMBAT_RANGE)
					{
						MissionMapEvents.UpdateCombatTimer(0.0f);
						initiatingCombat = false;
						combatTarget = null;
						oldCombatTargets.Clear();
						persutCombatInitiated = false;
						persistantCombatInitiated = false;

					}
					else if (Time.time - initiateCombatTime > COMBAT_TIMER_DURATION)
					{
						// CurrentEnemy is read from the MapShip on the target's root before
						// StartCombat, so it is set when the combat event fires.
						PlayerData.CurrentEnemy = combatTarget.root.GetComponent<MapShip>().ShipData;
						StartCombat(combatTarget);
						MissionMapEvents.UpdateCombatTimer(0.0f);
						initiatingCombat = false;
						oldCombatTargets.Add(combatTarget);
						combatTarget = null;
						// The lock is released last, after the target is recorded and the
						// countdown state reset.
						SetTargetsNull();
					}
				}
				else if (lockedTransform != combatTarget || Vector3.SqrMagnitude(_transform.position - combatTarget.position) > COMBAT_RANGE)
				{
					MissionMapEvents.UpdateCombatTimer(0.0f);
					initiatingCombat = false;
					combatTarget = null;
					oldCombatTargets.Clear();
				}
				else
				{
					MissionMapEvents.UpdateCombatTimer(Mathf.Clamp01((Time.time - initiateCombatTime) / COMBAT_TIMER_DURATION));
					if (Time.time - initiateCombatTime > COMBAT_TIMER_DURATION)
					{
						PlayerData.CurrentEnemy = combatTarget.root.GetComponent<MapShip>().ShipData;
						StartCombat(combatTarget);
						MissionMapEvents.UpdateCombatTimer(0.0f);
						initiatingCombat = false;
						oldCombatTargets.Add(combatTarget);
						combatTarget = null;
						SetTargetsNull();
					}
				}
			}
		}

		/// <summary>
		/// Empty, so reaching the stopping distance triggers nothing for the player ship.
		/// </summary>
		public override void OnWithinStoppingDistance() {}
		private void OnShipEnteringDestination(Transform ship)
		{
			// Releases the lock when the locked enemy's root reports becoming inactive.
			if (lockedTarget && ship.transform.root == lockedTransform)
			{
				SetEnemyTarget();
			}
		}

		/// <summary>
		/// Clears location flags but leaves lockedTarget as is, so an enemy lock overrides this
		/// point again on the next Update.
		/// </summary>
		private void SetMapTarget(Vector3 mapTarget)
		{
			SetLocationTargetsNull();
			SetTarget(mapTarget);
		}

		/// <summary>
		/// Clears whichever lock targetType last named; targetType keeps its value after a release,
		/// so the default branch needs a value outside the enum.
		/// </summary>
		private void SetTargetsNull()
		{
			switch (targetType)
			{
				case TargetType.Enemy:
					{
						SetEnemyTarget();
						break;
					}
				case TargetType.Location:
					{
						SetLocationTarget();
						break;
					}
				default:
					{
						SetTargetNull();
						break;
					}
			}
		}

		private void SetTargetNull()
		{
			SetLocationTargetsNull();
			lineRenderer.material.SetTexture("_MainTex", lineTexture);
			lockedTarget = false;
			lockedTransform = null;
			targetSet = false;
			NavAgentSetActive(false);
			MissionMapEvents.ShipTargetReleased();
		}

		/// <summary>
		/// With null, drops the lock and fires ShipTargetReleased; otherwise locks the enemy's root
		/// with the enemy line texture and fires ShipTargeted, leaving Update to set the
		/// destination each frame.
		/// </summary>
		private void SetEnemyTarget(Transform enemy = null)
		{
			SetLocationTargetsNull();
			if (enemy == null)
            {
                lineRenderer.material.SetTexture("_MainTex", lineTexture);
                lockedTarget = false;
                lockedTransform = null;
				targetSet = false;
				NavAgentSetActive(false);
				MissionMapEvents.ShipTargetReleased();
				return;
            }
			NavAgentSetActive(true);
			lineRenderer.material.SetTexture("_MainTex", lineEnemyTexture);
            lockedTarget = true;
            targetType = TargetType.Enemy;
            lockedTransform = enemy.transform.root;
			MissionMapEvents.ShipTargeted(lockedTransform);
		}

		/// <summary>
		/// ShipTargetReleased fires on both paths; a location target is set once here and, unlike
		/// an enemy, is not refreshed in Update.
		/// </summary>
		private void SetLocationTarget(int locationIndex = -1)
		{
			SetLocationTargetsNull();
			MissionMapEvents.ShipTargetReleased();
			if (locationIndex == -1)
			{
				lineRenderer.material.SetTexture("_MainTex", lineTexture);
				lockedTarget = false;
				lockedTransform = null;
				targetSet = false;
				NavAgentSetActive(false);
			}
			else
			{
				NavAgentSetActive(true);
				lineRenderer.material.SetTexture("_MainTex", lineEnemyTexture);
				lockedTarget = true;
				targetType = TargetType.Location;
				lockedTransform = mapLocations[locationIndex]._transform;
				mapLocations[locationIndex].isTargeted = true;
				SetTarget(lockedTransform.position);
			}
		}

		/// <summary>
		/// Clears isTargeted on every registered location so a new lock can flag just its own.
		/// </summary>
		private void SetLocationTargetsNull()
		{
			for (int i = 0; i < mapLocations.Length; i++)
			{
				mapLocations[i].isTargeted = false;
			}
		}

		/// <summary>
		/// Saves the pose that Awake restores, flags the combat kind with persistent taking
		/// precedence over pursuit, then fires StartCombat in every case.
		/// </summary>
		private void StartCombat(Transform target)
		{
			PlayerData.MapLocation = _transform.position;
			PlayerData.MapRotation = _transform.eulerAngles;
			
			if (persistantCombatInitiated)
			{
				MissionMapEvents.SetPersistantCombat();
			}
			else if (persutCombatInitiated)
			{
				MissionMapEvents.SetPersuitCombat();
			}
			
			
			{
				MissionMapEvents.StartCombat(target);
			}
		}

		private Transform OnRequestPlayer()
		{
			return transform;
		}
		private void OnRegisterMapIcon(Transform iconTransform, Location location, Vector2 offset)
		{
			mapLocationsList.Add(iconTransform.GetComponent<MapLocation>());
			// The array is rebuilt on each change so the touch handlers can index it directly.
			mapLocations = mapLocationsList.ToArray();
		}
		private void OnRemoveMapIcon(Transform iconTransform)
		{
			// List.Remove drops only the first matching entry.
			mapLocationsList.Remove(iconTransform.GetComponent<MapLocation>());
			mapLocations = mapLocationsList.ToArray();
		}

		/// <summary>
		/// Locks each Settlement-type location that is not a SettlementMissionMapLocation; each
		/// call replaces the previous lock, so the last such location in array order wins.
		/// </summary>
		private void OnPortClicked()
		{
			for (int i = 0; i < mapLocations.Length; i++)
			{
				if (mapLocations[i].LocationType == LocationType.Settlement)
				{
					var treasureLocation = mapLocations[i] as SettlementMissionMapLocation;
					if (treasureLocation == null)
						SetLocationTarget(i);
				}
			}
		}

		private void OnCameraZoom(float zoom)
		{
			// Zoom 0 gives scale 10, width 1 and tiling 0.2; zoom 0.5 gives 20, 2 and 0.13; zoom 1
			// gives 30, 3 and 0.06.
			float scale = TARGET_SCALE_MIN + (TARGET_SCALE_MAX - TARGET_SCALE_MIN) * zoom;
			lineRenderer.startWidth = lineRenderer.endWidth = WIDTH_MIN + (WIDTH_MAX - WIDTH_MIN) * zoom;
			lineRenderer.material.SetTextureScale("_MainTex", new Vector2(PATH_TILING_MIN + (PATH_TILING_MAX - PATH_TILING_MIN) * zoom, 1));
			targetSprite.transform.localScale = new Vector3(scale, scale, scale);
		}

		private void MissionMapEvents_OnEnemyPersue(Transform enemy)
		{
			// Matching by instance ID adds each enemy once, so the attack sound plays only on its
			// first pursuit event.
			if (persuingEnemies.FindIndex(x => x.GetInstanceID() == enemy.GetInstanceID()) == -1)
			{
				PlayEnemyAttackSound();
				persuingEnemies.Add(enemy);
				inPersuit = true;
			}
		}

		private void MissionMapEvents_OnEnemyPersuePersistant(Transform enemy)
		{
			if (persistantEnemies.FindIndex(x => x.GetInstanceID() == enemy.GetInstanceID()) == -1)
			{
				persistantEnemies.Add(enemy);
				inPersuit = true;
			}
		}

		/// <summary>
		/// Removes the enemy only from the pursuing list, so inPersuit stays true while any
		/// persistent enemy remains; any pursuit countdown is cancelled, whichever enemy it was
		/// for.
		/// </summary>
		private void MissionMapEvents_OnEnemyPassive(Transform enemy)
		{
			persuingEnemies.RemoveAll(x => x.GetInstanceID() == enemy.GetInstanceID());
			if (persutCombatInitiated)
			{
				MissionMapEvents.UpdateCombatTimer(0.0f);
				initiatingCombat = false;
				combatTarget = null;
				oldCombatTargets.Clear();
				persutCombatInitiated = false;
			}
			if (persuingEnemies.Count == 0 && persistantEnemies.Count == 0)
			{
				inPersuit = false;
			}
		}

		List<Transform> persuingEnemies = new List<Transform>();
		List<Transform> persistantEnemies = new List<Transform>();

		public class GenericTarget
		{
			public Transform Transform;
			/// <summary>
			/// Holds one Transform, set by the constructor.
			/// </summary>
			public GenericTarget(Transform transform)
			{
				Transform = transform;
			}
		}
	}
}
