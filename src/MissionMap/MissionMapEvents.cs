/*
 * Acts as a static message hub for the mission map. Each public static event is paired with a
 * static method of the same name that raises it, so senders call the method and receivers
 * subscribe to the event, and neither needs a reference to the other. Every raiser first checks
 * for subscribers: a void raiser with none does nothing, and a value-returning raiser falls back
 * to a default, some of them also logging an error. Events with a return type act as queries
 * answered by whichever component subscribed. Because the events are static, a handler stays
 * attached until it is removed with -=, even after its object is disabled.
 */
using UnityEngine;
using System;
using static EventManager;
using static Database;
using WelbeVel.Quests;
using WelbeVel.Hub;

namespace MissionMap
{
	/// <summary>
	/// Only this class can invoke events it declares; other classes can only add or remove
	/// handlers, which is why every event has a public raiser method below.
	/// </summary>
	public class MissionMapEvents
	{
		//Player Trigger Events
		public static event GenericDelegate<Transform> OnStartCombat;
		/// <summary>
		/// Raised separately from OnStartCombat and carries enemy data instead of a Transform;
		/// neither raiser calls the other, so a sender that wants both must call both.
		/// </summary>
		public static event GenericDelegate<EnemyShipData> OnStartCombatData;
		public static event Event OnSetPersuitCombat;
        public static event Event OnSetPersistantCombat;
        public static event GenericDelegate<Transform> OnEnemyPersuePersistant;
		public static event Event OnEscapePersuitCombat;
		public static event GenericDelegate<float> OnUpdateCombatTimer;
		public static event Event OnShowMainQuest;
		public static event Event OnShowStoryQuest;

		public static event GenericDelegate<Vector3> OnMapTouch;
		public static event GenericDelegate<Vector3> OnMapRelease;
		public static event GenericDoubleDelegate<Vector3, Vector3> OnMapDrag;
		/// <summary>
		/// Same signature as OnMapDrag but a separate event, so a handler on one never receives
		/// calls raised through the other.
		/// </summary>
		public static event GenericDoubleDelegate<Vector3, Vector3> OnCameraDrag;
		public static event GenericDoubleDelegate<Touch, Touch> OnMapPinch;
		/// <summary>
		/// The second argument is a completion callback handed to the subscriber; this class never
		/// invokes it itself.
		/// </summary>
		public static event Action<Transform, Action> OnCameraMoveToTarget;
		public static event GenericDelegate<CameraTarget> OnSetCameraTarget;

		public static event GenericDelegate<Transform> OnShipBecameInactive;
		public static event GenericDelegate<Transform> OnShipBecameActive;
		public static event GenericDelegate<Transform> OnShipPathComplete;
		public static event GenericDelegate<Transform> OnShipTargeted; 
		
		public static event GenericDelegate<Transform> OnEnemyPersue;
		public static event GenericDelegate<Transform> OnEnemyPassive;
		/// <summary>
		/// For query events like this one, invoking a multicast delegate runs every attached
		/// handler but returns only the last handler's result, so more than one subscriber makes
		/// the earlier answers invisible.
		/// </summary>
		public static event GenericReturn<bool> OnRequestPersuingEnemy;
		public static event GenericDelegate<SettlementConvoyQuest> OnSpawnConvoyAttackers;
		public static event Event OnAbandonConvoyQuest;
		public static event Event OnDespawnPersuingEnemy;
		public static event Event OnShipTargetReleased;
		public static event Event OnShowShipInfo;
		public static event Event OnHideShipInfo;

		//Combat Manager Events
		public static event GenericDelegate<Transform> OnRegisterShip;
		public static event GenericDelegate<Transform> OnRegisterAlly;
		public static event GenericDelegate<Transform> OnDespawnAlly;
		/// <summary>
		/// Answered by whoever owns the player; MissionMapIcons asks once in Start and keeps the
		/// result.
		/// </summary>
		public static event GenericReturn<Transform> OnRequestPlayer;

		//Map Icon Events
		public static event GenericTripleDelegate <Transform, Location, Vector2>OnRegisterMapIcon;
		public static event ReturnDelegate <Transform, LocationID> OnRequestSettlementLocation;
		public static event GenericDelegate<Transform> OnRemoveMapIcon;
		/// <summary>
		/// With no subscriber the query falls back to CameraTarget.Player instead of failing.
		/// </summary>
		public static event GenericReturn<CameraTarget> OnRequestCameraTargetType;

		//Map Events
		public static event Event OnPlayerClicked;
		public static event Event OnPortClicked;
		public static event GenericDelegate<bool> OnMapPaused;
		public static event GenericDelegate<int> OnEnterSettlementMissionLocation;

		//Hud Events
		public static event GenericDoubleDelegate<LocationID, ShopData> OnEnterSettlement;
		public static event Event OnEnterHub;
		public static event GenericDelegate<CameraTarget> OnCameraTargetChanged;
		public static event Event OnOpenMenu;
		public static event Event OnCloseMenu;
		public static event GenericDoubleDelegate<Transform, string> OnSendToShipPool;
		/// <summary>
		/// Paired with OnSendToShipPool; the string key passed to both raisers is forwarded
		/// unchanged, so returns and requests must use matching keys.
		/// </summary>
		public static event ReturnDelegate<Transform, string> OnRequestFromShipPool;
		public static event GenericDelegate<float> OnCameraZoom;
		public static event GenericDelegate<bool> OnNewMainQuestAvailible;
		public static event GenericReturn<Inventory> OnRequestShipInventory;
		public static event GenericReturn<Inventory> OnRequestWarehouseInventory;
		
		public static event Event OnTutorialDisableAbandonQuest;
		public static event Event OnTutorialDisableShipInfo;
		
		/// <summary>
		/// Keyed by LocationID and answered with an array, or null when nobody subscribes.
		/// </summary>
		public static event ReturnDelegate<Quest[], LocationID> OnRequestSettlementQuests;
		public static event GenericDelegate<int> OnAcceptQuest;

		//Treasure Events
		public static event Event OnEnterTreasureLocation;
		
		//Tutorial Events
		public static event Event OnCombatTutorialShip;

		//Maze Minigame
		public static event GenericDelegate<Transform> OnUpdateMazePoints;
		/// <summary>
		/// Queries by callback instead of a return value, so a subscriber may answer later than the
		/// raise call.
		/// </summary>
		public static event GenericDelegate<Action<Transform>> OnRequestMazePoint;
		public static event Event OnMazeFinished;
		
		//Christmas Minigame
        public static event Event OnChristmasTreasureFound;

		public static void UpdateMazePoints(Transform points)
		{
			// An event with no handlers is null, and invoking it would throw
			// NullReferenceException; the same check guards every raiser below.
			if (OnUpdateMazePoints != null)
			{
				OnUpdateMazePoints(points);
			}
		}

		/// <summary>
		/// The answer arrives through cb, which is passed unchanged to each subscriber; with no
		/// subscriber cb is never called.
		/// </summary>
		public static void RequestMazePoints(Action<Transform> cb)
		{
			if (OnRequestMazePoint != null)
			{
				OnRequestMazePoint(cb);
			}
		}

		public static void MazeFinished()
		{
			if (OnMazeFinished != null)
			{
				OnMazeFinished();
			}
		}

		/// <summary>
		/// Forwards the target Transform unchanged; choosing or validating the combat target is
		/// left to the handlers.
		/// </summary>
		public static void StartCombat(Transform target)
		{
			if (OnStartCombat != null)
			{
				OnStartCombat (target);
			}
		}

		public static void StartCombatData(EnemyShipData shipData)
		{
			if (OnStartCombatData != null)
			{
				OnStartCombatData (shipData);
			}
		}

		public static void SetPersuitCombat ()
		{
			if (OnSetPersuitCombat != null)
			{
				OnSetPersuitCombat ();
			}
		}

        /// <summary>
        /// A separate event from OnSetPersuitCombat; raising one does not raise the other.
        /// </summary>
        public static void SetPersistantCombat()
        {
            if (OnSetPersistantCombat != null)
            {
                OnSetPersistantCombat();
            }
        }

		public static void EscapePersuitCombat ()
		{
			if (OnEscapePersuitCombat != null)
			{
				OnEscapePersuitCombat ();
			}
		}

		/// <summary>
		/// The float goes to listeners unchanged; its units and range are whatever the caller uses.
		/// </summary>
		public static void UpdateCombatTimer (float timeValue)
		{
			if (OnUpdateCombatTimer != null)
			{
				OnUpdateCombatTimer (timeValue);
			}
		}

		/// <summary>
		/// MapTouch, MapRelease, MapDrag, CameraDrag and MapPinch forward raw input values
		/// unchanged; no filtering, conversion or dead-zone handling happens here.
		/// </summary>
		public static void MapTouch (Vector3 touchPos)
		{
			if (OnMapTouch != null)
			{
				OnMapTouch (touchPos);
			}
		}

		public static void MapRelease (Vector3 releasePos)
		{
			if (OnMapRelease != null)
			{
				OnMapRelease (releasePos);
			}
		}

		public static void MapDrag(Vector3 dragPos, Vector3 dragDelta)
		{
			if (OnMapDrag != null)
			{
				OnMapDrag (dragPos, dragDelta);
			}
		}

		public static void CameraDrag(Vector3 dragPos, Vector3 dragDelta)
		{
			if (OnCameraDrag != null)
			{
				OnCameraDrag (dragPos, dragDelta);
			}
		}

		/// <summary>
		/// Touch is a struct, so each handler receives copies of the two touches as they were when
		/// the raise happened.
		/// </summary>
		public static void MapPinch(Touch touchOne, Touch touchTwo)
		{
			if (OnMapPinch != null)
			{
				OnMapPinch (touchOne, touchTwo);
			}
		}

		/// <summary>
		/// If nothing subscribes, onComplete is never invoked, so code that continues only inside
		/// that callback stalls.
		/// </summary>
		public static void CameraMoveToTarget(Transform targetPos, Action onComplete)
		{
			if (OnCameraMoveToTarget != null)
			{
				OnCameraMoveToTarget (targetPos, onComplete);
			}
		}

		public static void SetCameraTarget(CameraTarget camTarget)
		{
			if (OnSetCameraTarget != null)
			{
				OnSetCameraTarget (camTarget);
			}
		}

		public static void ShipBecameInactive(Transform shipTransform)
		{
			if (OnShipBecameInactive != null)
			{
				OnShipBecameInactive (shipTransform);
			}
		}

		public static void ShipBecameActive(Transform shipTransform)
		{
			if (OnShipBecameActive != null)
			{
				OnShipBecameActive (shipTransform);
			}	
		}

		public static void ShipPathComplete(Transform shipTransform)
		{
			if (OnShipPathComplete != null)
			{
				OnShipPathComplete (shipTransform);
			}
		}

		public static void ShipTargeted(Transform shipTransform)
		{
			if (OnShipTargeted != null)
			{
				OnShipTargeted (shipTransform);
			}
		}

		public static void EnemyPersue(Transform enemyTransform)
		{
			if (OnEnemyPersue != null)
			{
				OnEnemyPersue (enemyTransform);
			}
		}

        /// <summary>
        /// Persistent pursuit has its own event; handlers of OnEnemyPersue are not told.
        /// </summary>
        public static void EnemyPersuePersistant(Transform enemyTransform)
        {
            if (OnEnemyPersuePersistant != null)
            {
                OnEnemyPersuePersistant(enemyTransform);
            }
        }

		public static void EnemyPassive(Transform enemyTransform)
		{
			if (OnEnemyPassive != null)
			{
				OnEnemyPassive (enemyTransform);
			}
		}

		/// <summary>
		/// False is both a real answer and the no-listener fallback; only the logged error tells
		/// the two cases apart.
		/// </summary>
		public static bool RequestPersuingEnemy()
		{
			if (OnRequestPersuingEnemy != null)
			{
				return OnRequestPersuingEnemy ();
			}
		
			Debug.LogError("No listeners for OnRequestPersuingEnemy found, returning false");
			return false;
		}

		/// <summary>
		/// The quest object is passed through unchanged to the handlers that spawn the attackers.
		/// </summary>
		public static void SpawnConvoyAttackers(SettlementConvoyQuest convoyQuest)
		{
			if (OnSpawnConvoyAttackers != null)
			{
				OnSpawnConvoyAttackers(convoyQuest);
			}
		}

		public static void AbandonConvoyQuest()
		{
			if (OnAbandonConvoyQuest != null)
			{
				OnAbandonConvoyQuest();
			}
		}

		public static void DespawnPersuingEnemy()
		{
			if (OnDespawnPersuingEnemy != null)
			{
				OnDespawnPersuingEnemy ();
			}
		}

		public static void ShipTargetReleased()
		{
			if (OnShipTargetReleased != null)
			{
				OnShipTargetReleased ();
			}
		}

		public static void ShowShipInfo()
		{
			if (OnShowShipInfo != null)
			{
				OnShowShipInfo ();
			}
		}

		public static void HideShipInfo()
		{
			if (OnHideShipInfo != null)
			{
				OnHideShipInfo ();
			}
		}

		/// <summary>
		/// Registration only notifies subscribers; this class keeps no list of ships.
		/// </summary>
		public static void RegisterShip (Transform shipTransform)
		{
			if (OnRegisterShip != null)
			{
				OnRegisterShip (shipTransform);
			}
		}

		public static void RegisterAlly(Transform allyTransform)
		{
			if (OnRegisterAlly != null)
			{
				OnRegisterAlly (allyTransform);
			}
		}

		public static void DespawnAlly(Transform allyTransform)
		{
			if (OnDespawnAlly != null)
			{
				OnDespawnAlly (allyTransform);
			}
		}

		/// <summary>
		/// Unlike most queries here, the no-listener case returns null without logging.
		/// MissionMapIcons stores this result in Start and reads its position every LateUpdate.
		/// </summary>
		public static Transform RequestPlayer()
		{
			if (OnRequestPlayer != null)
			{
				return OnRequestPlayer ();
			} 

			return null;
		}

		/// <summary>
		/// MissionMapIcons builds one icon per call without checking for an existing one, so
		/// registering the same transform twice yields two icons.
		/// </summary>
		public static void RegisterMapIcon (Transform iconLocation, Database.Location location, Vector2 offset)
		{
			if (OnRegisterMapIcon != null) 
			{
				OnRegisterMapIcon (iconLocation, location, offset);
			}
		}

		/// <summary>
		/// Logs an error and returns null when no settlement provider has subscribed, so callers
		/// must handle a null Transform.
		/// </summary>
		public static Transform RequestSettlementLocation (LocationID locationID)
		{
			if (OnRequestSettlementLocation != null) 
			{
				return OnRequestSettlementLocation (locationID);
			}

			Debug.LogError("No listeners found for OnRequestSettlementLocation, returning null");
			return null;
		}

		/// <summary>
		/// MissionMapIcons removes only the first icon whose target matches, so one call undoes one
		/// registration.
		/// </summary>
		public static void RemoveMapIcon (Transform iconLocation)
		{
			if (OnRemoveMapIcon != null) 
			{
				OnRemoveMapIcon (iconLocation);
			}
		}

		/// <summary>
		/// Falls back to CameraTarget.Player, so callers always get a usable value even with no
		/// camera controller listening.
		/// </summary>
		public static CameraTarget RequestCameraTargetType()
		{
			if (OnRequestCameraTargetType != null)
			{
				return OnRequestCameraTargetType();
			}

			Debug.LogError("No listeners found for OnRequestCameraTargetType, defaulting to player camera target");
			return CameraTarget.Player;
		}

		public static void PlayerClicked()
		{
			if (OnPlayerClicked != null) 
			{
				OnPlayerClicked ();
			}
		}

		public static void PortClicked()
		{
			if (OnPortClicked != null) 
			{
				OnPortClicked ();
			}
		}

		/// <summary>
		/// The flag is passed as given; handlers decide what pausing means for them.
		/// </summary>
		public static void MapPaused(bool paused)
		{
			if (OnMapPaused != null)
			{
				OnMapPaused (paused);
			}
		}

		/// <summary>
		/// The int is a group index forwarded unchanged; any bounds checking is up to the handlers.
		/// </summary>
		public static void EnterSettlementMissionLocation(int groupIndex)
		{
			if (OnEnterSettlementMissionLocation != null)
			{
				OnEnterSettlementMissionLocation (groupIndex);
			}
		}

		/// <summary>
		/// Sends the location and its shop data together so a handler does not need a second
		/// lookup.
		/// </summary>
		public static void EnterSettlement(LocationID locationID, ShopData shopData)
		{
			if (OnEnterSettlement != null) 
			{
				OnEnterSettlement(locationID, shopData);
			}
		}

		public static void EnterHub()
		{
			if (OnEnterHub != null)
			{
				OnEnterHub ();
			}
		}

		public static void ShowMainQuest ()
		{
			if (OnShowMainQuest != null)
			{
				OnShowMainQuest ();
			}
		}

		public static void ShowStoryQuest ()
		{
			if (OnShowStoryQuest != null)
			{
				OnShowStoryQuest ();
			}
		}

		public static void CameraTargetChanged(CameraTarget cameraTarget)
		{
			if (OnCameraTargetChanged != null) 
			{
				OnCameraTargetChanged (cameraTarget);
			}
		}

		public static void OpenMenu()
		{
			if (OnOpenMenu != null) 
			{
				OnOpenMenu ();
			}
		}

		public static void CloseMenu()
		{
			if (OnCloseMenu != null) 
			{
				OnCloseMenu ();
			}
		}

		public static void SendToShipPool(Transform transform, string shipType)
		{
			if (OnSendToShipPool != null)
			{
				OnSendToShipPool(transform, shipType);
			}
		}

		/// <summary>
		/// Returns null silently when nothing answers, the same as a pool with no ship for the key,
		/// so callers must check for null.
		/// </summary>
		public static Transform RequestFromShipPool(string shipType)
		{
			if (OnRequestFromShipPool != null)
			{
				return OnRequestFromShipPool(shipType);
			}

			return null;
		}

		/// <summary>
		/// MissionMapIcons converts this value into an icon scale of 1 - 0.5 * zoom and a font
		/// factor of 1 - zoom.
		/// </summary>
		public static void CameraZoom(float zoom)
		{
			if (OnCameraZoom != null)
			{
				OnCameraZoom(zoom);
			}
		}

		/// <summary>
		/// MissionMapIcons uses this flag to toggle the quest marker on the first Hub icon.
		/// </summary>
		public static void NewMainQuestAvailible(bool questAvailible)
		{
			if (OnNewMainQuestAvailible != null) 
			{
				OnNewMainQuestAvailible(questAvailible);
			}
		}

		/// <summary>
		/// Logs an error and returns null when no inventory owner has subscribed.
		/// </summary>
		public static Inventory RequestShipInventory()
		{
			if (OnRequestShipInventory != null)
			{
				return OnRequestShipInventory();
			}

			Debug.LogError("No listeners found for OnRequestShipInventory, returning null");
			return null;
		}

		/// <summary>
		/// Behaves like RequestShipInventory but for the warehouse, with the same null fallback.
		/// </summary>
		public static Inventory RequestWarehouseInventory()
		{
			if (OnRequestWarehouseInventory != null)
			{
				return OnRequestWarehouseInventory();
			}

			Debug.LogError("No listeners found for OnRequestWarehouseInventory, returning null");
			return null;
		}

		public static void TutorialDisableAbandonQuest()
		{
			if (OnTutorialDisableAbandonQuest != null)
			{
				OnTutorialDisableAbandonQuest();
			}
		}

		public static void TutorialDisableShipInfo()
		{
			if (OnTutorialDisableShipInfo != null)
			{
				OnTutorialDisableShipInfo();
			}
		}

		/// <summary>
		/// With no listener this returns null rather than an empty array, so callers that loop over
		/// the result must check for null first.
		/// </summary>
		public static Quest[] RequestSettlementQuests(LocationID settlementID)
		{
			if (OnRequestSettlementQuests != null)
			{
				return OnRequestSettlementQuests(settlementID);
			}

			Debug.LogError("No listeners found for OnRequestSettlementQuests, returning null");
			return null;
		}

		/// <summary>
		/// Only the quest ID is forwarded; looking up and validating the quest is left to the
		/// handler.
		/// </summary>
		public static void AcceptQuest(int questID)
		{
			if (OnAcceptQuest != null)
			{
				OnAcceptQuest(questID);
			}
		}

		public static void EnterTreasureLocation()
		{
			if (OnEnterTreasureLocation != null)
			{
				OnEnterTreasureLocation();
			}
		}

		/// <summary>
		/// Like every other raiser, this does nothing when no handler is attached.
		/// </summary>
		public static void CombatTutorialShip()
		{
			if (OnCombatTutorialShip != null)
			{
				OnCombatTutorialShip();
			}
		}

		//For Christmas Event
        public static void ChristmasTreasureFound()
        {
            if (OnChristmasTreasureFound != null)
            {
                OnChristmasTreasureFound();
            }
        }
	}
}
