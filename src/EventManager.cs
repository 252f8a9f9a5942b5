/*
 * Acts as a global static message hub. Each static event is a channel, and a matching static
 * method raises it only when at least one handler is attached, so senders and listeners never hold
 * references to each other. Listeners attach with += and must detach with -=, because the static
 * events keep every attached delegate reachable until it is removed. Void methods broadcast
 * synchronously to handlers in subscription order; if one handler throws, the exception reaches
 * the caller and the handlers after it are skipped. Query methods return a handler's value or a
 * fixed default, and Action-taking requests hand the callback to the listener to answer.
 */
using UnityEngine;
using System;
using BehaviorDesigner.Runtime;
using DaldeRio.Networking;

/// <summary>
/// Holds no instance state. Every event and method is static, so it is used through the type name,
/// and its invocation lists outlive any single scene or object that subscribed.
/// </summary>
public class EventManager {

    /// <summary>
    /// Parameterless signature, used by every broadcast that carries no data.
    /// </summary>
    public delegate void Event();
    /// <summary>
    /// Single-argument signature, with T as the payload type; most value and Transform channels use
    /// it.
    /// </summary>
    public delegate void GenericDelegate<T>(T item);
    /// <summary>
    /// Two-argument signature. For example, OnRegisterShipSize uses it to deliver a Transform and a
    /// float to handlers in one call.
    /// </summary>
    public delegate void GenericDoubleDelegate<T, Y>(T item1, Y item2);
    /// <summary>
    /// Three-argument signature, used in this class only by OnNetworkPlayerReceivedDamage.
    /// </summary>
    public delegate void GenericTripleDelegate<T, Y, Z>(T item1, Y item2, Z item3);
    /// <summary>
    /// Takes and returns the same type. RequestSpawnProjectile and RequestEnemy use it to pass a
    /// GameObject in and get a GameObject back.
    /// </summary>
    public delegate T ReturnDelegate<T>(T item);
    /// <summary>
    /// Overload by arity whose type parameters run return-type first. ReturnDelegate&lt;int,
    /// ProjectileType&gt; therefore takes a ProjectileType and returns an int, as
    /// OnRequestAmmoAmount does.
    /// </summary>
    public delegate T ReturnDelegate<T, Y>(Y item);
    /// <summary>
    /// Parameterless query signature. When several handlers are attached, invoking the multicast
    /// delegate yields only the value returned by the last one in the invocation list.
    /// </summary>
    public delegate T GenericReturn<T>();

    #region Input Calls
    /// <summary>
    /// Continuous input channels. Values are forwarded unchanged, so any range, clamping or
    /// dead-zone rule belongs to the sender or the handlers, not to this class.
    /// </summary>
    public static event GenericDelegate<float> OnSteeringInputChanged;
    public static event GenericDelegate<float> OnThrottleInputChanged;
    public static event GenericDelegate<float> OnBrakeInputChanged;
    public static event Event OnFireInput;
    public static event Event OnSteeringWheelReleased;
    public static event GenericDelegate<Vector3> OnTouchInputBattleMap;
    /// <summary>
    /// Vector3 pos,pos2 should be in raycast space 0-1 range so they can be compared between screen resolutios
    /// </summary>
    public static event GenericDoubleDelegate<Vector3,Vector3> OnDragInputBattleMap;

    /// <summary>
    /// Set and Changed are separate channels. SetXAcceleration raises only OnXAccelerationSet and
    /// UpdateXAcceleration raises only OnXAccelerationChanged, so a listener on one never hears the
    /// other.
    /// </summary>
    public static event GenericDelegate<float> OnXAccelerationSet;
    public static event GenericDelegate<float> OnYAccelerationSet;
    public static event GenericDelegate<float> OnXAccelerationChanged;
    public static event GenericDelegate<float> OnYAccelerationChanged;
    /// <summary>
    /// Zoom follows the same split: ZoomChanged raises OnZoomChanged and SetZoom raises OnSetZoom.
    /// Camera yaw is split the same way further down.
    /// </summary>
    public static event GenericDelegate<float> OnZoomChanged;
    public static event GenericDelegate<float> OnSetZoom;
    public static event GenericDelegate<bool> OnFreezeGame;
    #endregion
    #region Ship Related Calls
    /// <summary>
    /// Registration channels only forward the Transform. Any list of players, enemies or allies is
    /// kept by whichever object subscribes.
    /// </summary>
    public static event GenericDelegate<Transform> OnRegisterPlayer;
    /// <summary>
    /// Answered through RequestPlayer. If more than one object subscribes, the last one attached
    /// supplies the result.
    /// </summary>
    public static event GenericReturn<Transform> OnRequestPlayer;
    public static event GenericDelegate<Transform> OnRegisterEnemy;
    public static event GenericDelegate<Transform> OnUnregisterEnemy;
    public static event GenericDelegate<Transform> OnRegisterTargetEnemy;
    public static event GenericDelegate<Transform> OnRegisterAlly;
    public static event Event OnSaveAllyHealth;
    public static event GenericDelegate<Transform> OnTargetChanged;
    /// <summary>
    /// Callback-style query. The handler receives the Action and calls it with the target it picks,
    /// later or not at all; this class never calls it.
    /// </summary>
    public static event GenericDelegate<Action<Transform>> OnRequestBestVisibleTarget;
    public static event GenericDoubleDelegate<Transform,float> OnRegisterShipSize;
    
    public static event GenericDelegate<float> OnGunsFired;
    public static event GenericDelegate<float> OnShipRammed;
    

    public static event GenericDelegate<float> OnCameraYawChanged;
    public static event GenericDelegate<float> OnSetCameraYaw;
    #endregion
    #region Weapons Related Calls
    /// <summary>
    /// Projectile spawning is a pass-through: the given GameObject goes to the handler, and the
    /// handler's returned GameObject goes back to the caller.
    /// </summary>
    public static event ReturnDelegate<GameObject> OnRequestSpawnProjectile;
    public static event GenericDelegate<GameObject> OnDespawnProjectile;
    public static event GenericDelegate<ProjectileType> OnAmmoTypeChanged;
    #endregion
    #region Boarding Related Calls
    /// <summary>
    /// Carries a state flag together with a Health component, in that order.
    /// </summary>
    public static event GenericDoubleDelegate<bool,Health> OnBoardingTriggered;
    public static event GenericDelegate<bool> OnBoardingComplete;
    /// <summary>
    /// Answered through IsBoardingComplete, which reports false when nobody subscribes.
    /// </summary>
    public static event GenericReturn<bool> OnIsBoardingComplete;
    public static event Event OnBoardingIsOver;
    #endregion

    #region Treasure Related Calls
    public static event GenericDoubleDelegate<Transform,float> OnShipInFiringRange;
    public static event Event OnNoShipInFiringRange;
    public static event Event OnTreasureCloseDistance;
    public static event Event OnTreasureMediumDistance;
    public static event Event OnTreasureFarDistance;
    public static event Event OnStartTreasureMission;
    #endregion
    #region Special Calls
    public static event Event OnFireSpecial;
    /// <summary>
    /// Arrays are reference types, so every handler receives the sender's own bool array. Edits
    /// made by one handler are visible to the sender and to later handlers.
    /// </summary>
    public static event GenericDelegate<bool[]> OnFireDirectionsSet;
    #endregion
    #region Player Change Calls
    public static event GenericDelegate<float> OnPlayerHealthChanged;
    public static event GenericDelegate<float> OnPlayerSailIntegrityChanged;
    public static event GenericDoubleDelegate<float,int> OnPlayerCrewChanged;
    public static event GenericDelegate<float> OnPlayerSpeedChanged;
    public static event GenericDoubleDelegate<float,float> OnCooldownChanged;
    public static event GenericDoubleDelegate<int, bool> OnSailSpeed;
    public static event Event OnPlayerDied;

    #endregion

    #region Pickup Calls
    public static event GenericDelegate<Vector3> OnDropPickup;
    public static event GenericDoubleDelegate<PickupType,float> OnPickup;
    /// <summary>
    /// The handler decides how many ProjectileType and int pairs it reports through the Action, and
    /// when.
    /// </summary>
    public static event GenericDelegate<Action<ProjectileType, int>> OnRequestAmmoAmounts;
    public static event ReturnDelegate<int, ProjectileType> OnRequestAmmoAmount;
    public static event GenericDoubleDelegate<ProjectileType, int> OnAmmoUsed;
    public static event GenericDelegate<ProjectileType> OnUseSpecialWeapon;
    #endregion

    #region Loot
    public static event Event OnPlayerLootEnter;
    public static event Event OnPlayerLootExit;
    public static event Event OnShowLoot;
    public static event GenericReturn<InventoryItem[]> OnRequestObtainedLoot;
    #endregion
    #region Treasure
    public static event Event OnPlayerTreasureEnter;
    public static event Event OnPlayerTreasureExit;
    public static event Event OnShowTreasure;
    public static event Event OnHideTreasure;
    #endregion

    #region NetworkCalls
    /// <summary>
    /// Damage report carrying the network object that was hit, the projectile type and the amount,
    /// in that argument order.
    /// </summary>
    public static event GenericTripleDelegate<NetworkGameObject, ProjectileType, float> OnNetworkPlayerReceivedDamage;
    public static event GenericDelegate<Transform> OnNetworkPlayerSpawned;
    public static event GenericDelegate<Transform> OnNetworkPlayerDestroyed;
    public static event Event OnNetworkPlayerRequestRespawn;
    /// <summary>
    /// The List instance is forwarded as is, so all handlers and the sender share one list object.
    /// </summary>
    public static event GenericDelegate<System.Collections.Generic.List<NetworkScores>> NetworkOnScoresUpdated;
    public static event GenericDelegate<Action<System.Collections.Generic.List<NetworkScores>>> NetworkOnRequestScores;
    /// <summary>
    /// Lookup keyed by a string. The result arrives through the Action, not as a return value.
    /// </summary>
    public static event GenericDoubleDelegate<string, Action<NetworkScores>> NetworkOnRequestScore;
    public static event GenericDelegate<int> NetworkMatchOnTimeLeftUpdated;
    #endregion

    #region Spawning
    public static event ReturnDelegate<GameObject> OnRequestEnemy;
    public static event GenericDelegate<Transform> OnShipRecycle;
    public static event GenericDelegate<Transform> OnShipBecameVisible;
    public static event GenericDelegate<Transform> OnShipBecameInvisible;

    #endregion

    #region Combat
    public static event GenericDelegate<Transform> OnEnemyHit;
    public static event Event OnPreKillPlayer;
    public static event Event OnPlayerKilled;
    public static event GenericDelegate<Transform> OnEnemyKilled;
    public static event GenericDelegate<Transform> OnAllyKilled;
    public static event GenericDelegate<Transform> OnRegisterDestination;
    public static event GenericDelegate<Transform> OnUnregisterDestination;
    #endregion

    #region Wave
    public static event GenericDelegate<int> OnWaveStart;
    public static event GenericDelegate<int> OnWaveClear;
    public static event GenericDelegate<int> OnWaveFailed;
    public static event Event OnWaveClearAnimationFinished;
    public static event Event OnWaveFailAnimationFinished;
    public static event Event OnEmergencyRepairShip;
    public static event Event OnRestartEndless;
    #endregion

    #region Mission Events
    public static event Event OnOrderAttack;
    public static event Event OnOrderFollow;
    public static event Event OnOrderStay;
    public static event Event OnOrderTakeCommand;
    public static event Event OnPreMissionComplete;
    public static event Event OnMissionComplete;
    public static event Event OnMissionFail;
    #endregion

    #region Game
    public static event GenericDelegate<int> OnSetCampaign;
    public static event GenericDelegate<int> OnSetMission;
    /// <summary>
    /// Typed with Behavior Designer's SharedInt, although SetDifficulty takes a plain int; the int
    /// is converted to SharedInt when the event is raised.
    /// </summary>
    public static event GenericDelegate<SharedInt> OnSetDifficulty;
    /// <summary>
    /// Float query behind RequestDifficulty, which falls back to 1.
    /// </summary>
    public static event GenericReturn<float> OnRequestDifficulty;
    public static event Event OnLoadNextMission;
    public static event Event OnRestartMission;
    public static event Event OnLoadMenu;
    public static event Event OnDifficultyCompleted;
    public static event Event OnShowWinScreen;
    public static event Event OnShowFailScreen;
    public static event GenericDelegate<int> OnFactionChanged;
    public static event GenericDelegate<RectTransform> OnPlayQuestCompleteEffect;
    #endregion

    #region Key Events
    public static event GenericDoubleDelegate<string,bool> OnKeyDrag;
    public static event Event OnKeyPoolRefresh;
    #endregion

    #region Sniper
    public static event Event OnShowAllyCommandScreen;
    public static event Event OnHideAllyCommandScreen;
    public static event Event OnTurnOffSpecialOffers;
    #endregion

    #region Camera
    public static event GenericDelegate<Transform> OnRegisterCameraPoint;
    #endregion

    #region Misc..
    public static event Event OnLanguageChanged;
    public static event Event OnLoadScene;
    public static event Event OnApplicationQuit;
    public static event Event OnApplicationPaused;
    public static event Event OnApplicationLostFocus;
    public static event Event OnSaveIAPPurchase;
    public static event Event OnMissionWon;
    public static event Event OnMissionLost;
    public static event Event OnSessionStart;
    public static event Event OnReturnToHub;
    #endregion

    #region Special Weapons
    /// <summary>
    /// Callback channels. The requester supplies the Action, and the subscriber answers with a
    /// screen position, a target or a special amount whenever it chooses.
    /// </summary>
    public static event GenericDelegate<Action<Vector2>> OnRequestTargettingLocation;
    public static event GenericDelegate<Action<Transform>> OnRequestTarget;
    public static event GenericDelegate<Action<SpecialType, int>> OnRequestSpecialAmount;
    public static event GenericDoubleDelegate<SpecialType, int> OnSpecialClick;
    public static event GenericDoubleDelegate<SpecialType, int> OnSpecialUsed;
    public static event ReturnDelegate<float, SpecialType> OnRequestSpecialDamage;
    #endregion

    #region Settings
    /// <summary>
    /// GetMovementControl queries this channel through a callback and answers 1 itself when nothing
    /// subscribes.
    /// </summary>
    public static event GenericDelegate<Action<int>> OnMovementControlSetup;
    public static event GenericDelegate<int> OnMovementSetupChanged;
    /// <summary>
    /// The camera-control methods GetCameraControl and SetCameraControl raise this pair, not the
    /// movement pair above.
    /// </summary>
    public static event GenericDelegate<Action<int>> OnRequestRotateControlSetup;
    public static event GenericDelegate<int> OnRotateControlSetupChanged;
    #endregion

    #region Method Calls
    #region Input Methods
    /// <summary>
    /// Every raiser below has this shape. The null check is needed because invoking a field-like
    /// event with no subscribers throws NullReferenceException; otherwise the event is invoked
    /// synchronously on the caller's thread.
    /// </summary>
    public static void UpdateSteeringInputChanged(float input)
    {
        if (OnSteeringInputChanged != null)
            OnSteeringInputChanged(input);
    }

    public static void UpdateThrottleInputChanged(float input)
    {
        if (OnThrottleInputChanged != null)
            OnThrottleInputChanged(input);
    }

    public static void UpdateBrakeInputChanged(float input)
    {
        if (OnBrakeInputChanged != null)
            OnBrakeInputChanged(input);
    }

    public static void FireInput()
    {
        if (OnFireInput != null)
            OnFireInput();
    }

    public static void TouchInputBattleMap(Vector3 input)
    {
        if (OnTouchInputBattleMap != null)
            OnTouchInputBattleMap(input);
    }

    /// <summary>
    /// Forwards both positions in the order received without converting them, so the sender must
    /// already have them in the space described on OnDragInputBattleMap.
    /// </summary>
    public static void DragInputBattleMap(Vector3 pos, Vector3 pos2)
    {
        if (OnDragInputBattleMap != null)
            OnDragInputBattleMap(pos, pos2);
    }


    public static void SetXAcceleration(float input)
    {
        if (OnXAccelerationSet != null)
            OnXAccelerationSet(input);
    }

    public static void SetYAcceleration(float input)
    {
        if (OnYAccelerationSet != null)
            OnYAccelerationSet(input);
    }

    public static void UpdateXAcceleration(float input)
    {
        if (OnXAccelerationChanged != null)
            OnXAccelerationChanged(input);
    }

    public static void UpdateYAcceleration(float input)
    {
        if (OnYAccelerationChanged != null)
            OnYAccelerationChanged(input);
    }

    public static void ZoomChanged(float input)
    {
        if (OnZoomChanged != null)
            OnZoomChanged(input);
    }
    public static void SetZoom(float zoom)
    {
        if (OnSetZoom != null)
            OnSetZoom(zoom);
    }

    public static void FreezeGame(bool state)
    {
        if (OnFreezeGame != null)
            OnFreezeGame(state);
    }

    public static void SteeringWheelReleased()
    {
        if (OnSteeringWheelReleased != null)
            OnSteeringWheelReleased();
    }
    #endregion
    #region Ship Methods
    public static void RegisterPlayer(Transform tr)
    {
        if (OnRegisterPlayer != null)
            OnRegisterPlayer(tr);
    }

    /// <summary>
    /// Returns the Transform from the last attached handler, or null when nothing subscribes, so
    /// callers must check for null before using it.
    /// </summary>
    public static Transform RequestPlayer()
    {
        if (OnRequestPlayer != null)
            return OnRequestPlayer();
        return null;
    }

    public static void RegisterEnemy(Transform tr)
    {
        if (OnRegisterEnemy != null)
            OnRegisterEnemy(tr);
    }

    public static void UnregisterEnemy(Transform tr)
    {
        if (OnUnregisterEnemy != null)
            OnUnregisterEnemy(tr);
    }

    public static void RegisterTargetEnemy(Transform tr)
    {
        if (OnRegisterTargetEnemy != null)
            OnRegisterTargetEnemy(tr);
    }

    public static void RegisterAlly(Transform tr)
    {
        if (OnRegisterAlly != null)
            OnRegisterAlly(tr);
    }

    public static void SaveAllyHealth()
    {
        if (OnSaveAllyHealth != null)
            OnSaveAllyHealth();
    }

    public static void RegisterDestination(Transform tr)
    {
        if (OnRegisterDestination != null)
            OnRegisterDestination(tr);
    }

    public static void UnregisterDestination(Transform tr)
    {
        if (OnUnregisterDestination != null)
            OnUnregisterDestination(tr);
    }

    public static void RegisterShipSize(Transform tr, float size)
    {
        if (OnRegisterShipSize != null)
            OnRegisterShipSize(tr, size);
    }

    /// <summary>
    /// Raises OnRequestTargettingLocation. With no handler the callback is dropped without being
    /// invoked, so a caller must not rely on getting an answer.
    /// </summary>
    public static void RequestTargettingPosition(Action<Vector2> callback)
    {
        if (OnRequestTargettingLocation != null)
            OnRequestTargettingLocation(callback);
    }

    public static void TargetChanged(Transform target)
    {
        if (OnTargetChanged != null)
            OnTargetChanged(target);
    }

    /// <summary>
    /// With no handler the callback is never called. With two handlers, both receive the same
    /// callback, which may then run twice.
    /// </summary>
    public static void RequestBestVisibleTarget(Action<Transform> callback)
    {
        if (OnRequestBestVisibleTarget != null)
            OnRequestBestVisibleTarget(callback);
    }

    public static void RequestTarget(Action<Transform> callback)
    {
        if (OnRequestTarget != null)
            OnRequestTarget(callback);
    }

    public static void GunsFired(float intensity)
    {
        if (OnGunsFired != null)
            OnGunsFired(intensity);
    }

    public static void ShipRammed(float intensity)
    {
        if (OnShipRammed != null)
            OnShipRammed(intensity);
    }

    public static void CameraYawChanged(float yaw)
    {
        if (OnCameraYawChanged != null)
            OnCameraYawChanged(yaw);
    }

    public static void SetCameraYaw(float yaw)
    {
        if (OnSetCameraYaw != null)
            OnSetCameraYaw(yaw);
    }
    #endregion
    #region Weapons Methods
    /// <summary>
    /// Returns the handler's GameObject, or null when nothing subscribes, so callers cannot assume
    /// an instance was spawned.
    /// </summary>
    public static GameObject RequestSpawnProjectile(GameObject projectile)
    {
        if (OnRequestSpawnProjectile != null)
            return OnRequestSpawnProjectile(projectile);

        return null;
    }

    public static void DespawnProjectile(GameObject projectile)
    {
        if (OnDespawnProjectile != null)
            OnDespawnProjectile(projectile);
    }

    public static void AmmoTypeChanged(ProjectileType type)
    {
        if (OnAmmoTypeChanged != null)
            OnAmmoTypeChanged(type);
    }

    public static void UseSpecialWeapon (ProjectileType type)
    {
        if (OnUseSpecialWeapon != null)
            OnUseSpecialWeapon(type);
    }
    #endregion
    #region Boarding Methods
    public static void BoardingComplete(bool state)
    {
        if (OnBoardingComplete != null)
            OnBoardingComplete(state);
    }

    /// <summary>
    /// The false fallback makes an absent boarding listener look the same as boarding not being
    /// complete.
    /// </summary>
    public static bool IsBoardingComplete()
    {
        if (OnIsBoardingComplete != null)
           return  OnIsBoardingComplete();
        return false;
    }
    #endregion

    #region Networking
    public static void NetworkPlayerReceivedDamage(NetworkGameObject player, ProjectileType type, float damage)
    {
        if (OnNetworkPlayerReceivedDamage != null)
            OnNetworkPlayerReceivedDamage(player, type, damage);
    }

    public static void NetworkPlayerSpawned(Transform player)
    {
        if (OnNetworkPlayerSpawned != null)
            OnNetworkPlayerSpawned(player);
    }

    public static void NetworkPlayerDestroyed(Transform player)
    {
        if (OnNetworkPlayerDestroyed != null)
            OnNetworkPlayerDestroyed(player);
    }

    public static void NetworkRequestPlayerRespawn()
    {
        if (OnNetworkPlayerRequestRespawn != null)
            OnNetworkPlayerRequestRespawn();
    }

    /// <summary>
    /// The same List object reaches every handler in turn, so a handler that adds or removes
    /// entries changes what later handlers see.
    /// </summary>
    public static void NetworkScoresUpdated(System.Collections.Generic.List<NetworkScores> scores)
    {
        if (NetworkOnScoresUpdated != null)
            NetworkOnScoresUpdated(scores);
    }

    /// <summary>
    /// The callback is passed through untouched and is never invoked if no listener is attached.
    /// </summary>
    public static void NetworkRequestScores(Action<System.Collections.Generic.List<NetworkScores>> callback)
    {
        if (NetworkOnRequestScores != null)
            NetworkOnRequestScores(callback);
    }

    /// <summary>
    /// playerID is forwarded as given, including null or empty. Any lookup rule lives in the
    /// handler.
    /// </summary>
    public static void NetworkRequestScore(string playerID, Action<NetworkScores> callback)
    {
        if (NetworkOnRequestScore != null)
            NetworkOnRequestScore(playerID, callback);
    }

    public static void NetworkMatchTimeLeftUpdated(int time)
    {
        if (NetworkMatchOnTimeLeftUpdated != null)
            NetworkMatchOnTimeLeftUpdated(time);
    }

    #endregion
    #region Boarding Methods
    public static void BoardingTriggered(bool state, Health enemy)
    {
        if (OnBoardingTriggered != null)
            OnBoardingTriggered(state, enemy);
    }
    #endregion
    #region Treasure Methods
    public static void ShipInFiringRange(Transform tr, float size)
    {
        if (OnShipInFiringRange != null)
            OnShipInFiringRange(tr, size);
    }

    public static void NoShipInFiringRange()
    {
        if (OnNoShipInFiringRange != null)
            OnNoShipInFiringRange();
    }


    /// <summary>
    /// The three distance methods raise independent events. Nothing here prevents more than one
    /// from firing or imposes an order between them.
    /// </summary>
    public static void TreasureCloseDistance()
    {
        if (OnTreasureCloseDistance != null)
            OnTreasureCloseDistance();
    }

    public static void TreasureMediumDistance()
    {
        if (OnTreasureMediumDistance != null)
            OnTreasureMediumDistance();
    }

    public static void TreasureFarDistance()
    {
        if (OnTreasureFarDistance != null)
            OnTreasureFarDistance();
    }

    public static void StartTreasureMission()
    {
        if (OnStartTreasureMission != null)
            OnStartTreasureMission();
    }
    #endregion
    #region Boarding Methods
    public static void BoardingIsOver()
    {
        if (OnBoardingIsOver != null)
            OnBoardingIsOver();
    }


    #endregion
    #region Special Methods
    public static void FireSpecial()
    {
        if (OnFireSpecial != null)
            OnFireSpecial();
    }

    /// <summary>
    /// SpecialClick and SpecialUsed send the same type and amount pair on separate events, so a
    /// listener on one does not see the other.
    /// </summary>
    public static void SpecialClick(SpecialType type, int amount)
    {
        if (OnSpecialClick != null)
            OnSpecialClick(type, amount);
    }

    public static void SpecialUsed(SpecialType type, int amount)
    {
        if (OnSpecialUsed != null)
            OnSpecialUsed(type, amount);
    }
    #endregion
    #region Mission Methods

    /// <summary>
    /// PreMissionComplete and MissionComplete raise distinct events. Any required order between
    /// them is kept by the caller, since this class stores nothing between calls.
    /// </summary>
    public static void PreMissionComplete()
    {
        if (OnPreMissionComplete != null)
            OnPreMissionComplete();
    }

    public static void MissionComplete()
    {
        if (OnMissionComplete != null)
            OnMissionComplete();
    }
    #endregion

    #region Mission Methods

    public static void MissionFail()
    {
        if (OnMissionFail != null)
            OnMissionFail();
    }
    #endregion

    #region Game Methods
    public static void SetCampain(int value)
    {
        if (OnSetCampaign != null)
            OnSetCampaign(value);
    }

    public static void SetMission(int value)
    {

        if (OnSetMission != null)
            OnSetMission(value);
    }

    /// <summary>
    /// The int argument goes through Behavior Designer's implicit int-to-SharedInt conversion, so
    /// handlers receive a SharedInt wrapper rather than the raw int.
    /// </summary>
    public static void SetDifficulty(int value)
    {
        if (OnSetDifficulty != null)
            OnSetDifficulty(value);
    }

    /// <summary>
    /// Falls back to 1 when nothing subscribes. With several handlers only the last result counts:
    /// handlers returning 0.5 and then 2, in subscription order, give 2.
    /// </summary>
    public static float RequestDifficulty()
    {
        if (OnRequestDifficulty != null)
            return OnRequestDifficulty();
        return 1;
    }

    public static void LoadNextMission()
    {
        if (OnLoadNextMission != null)
            OnLoadNextMission();
    }

    public static void RestartMission()
    {
        if (OnRestartMission != null)
            OnRestartMission();
    }

    public static void LoadMenu()
    {
        if (OnLoadMenu != null)
            OnLoadMenu();
    }

    public static void DifficultyCompleted()
    {
        if (OnDifficultyCompleted != null)
            OnDifficultyCompleted();
    }

    public static void ShowWinScreen()
    {
        if (OnShowWinScreen != null)
            OnShowWinScreen();
    }

    public static void ShowFailScreen()
    {
        if (OnShowFailScreen != null)
            OnShowFailScreen();
    }

    public static void FactionChanged(int index)
    {
        if (OnFactionChanged != null)
            OnFactionChanged(index);
    }

    public static void PlayQuestCompleteEffect(RectTransform questPosition)
    {
        if (OnPlayQuestCompleteEffect != null)
            OnPlayQuestCompleteEffect(questPosition);
    }
    #endregion

    #region Key Events
    /// <summary>
    /// Forwards the string and bool without checking either value.
    /// </summary>
    public static void KeyDrag(string _string, bool _bool)
    {
        if (OnKeyDrag != null)
            OnKeyDrag(_string, _bool);
    }

    public static void KeyPoolRefresh()
    {
        if (OnKeyPoolRefresh != null)
            OnKeyPoolRefresh();
    }
    #endregion

    #region Sniper
    public static void ShowAllyCommandScreen()
    {
        if (OnShowAllyCommandScreen != null)
            OnShowAllyCommandScreen();
    }

    public static void HideAllyCommandScreen()
    {
        if (OnHideAllyCommandScreen != null)
            OnHideAllyCommandScreen();
    }

    public static void TurnOffSpecialOffers()
    {
        if (OnTurnOffSpecialOffers != null)
            OnTurnOffSpecialOffers();
    }
    #endregion

    /// <summary>
    /// Each handler receives the same array instance, and a null array is forwarded as null.
    /// </summary>
    public static void FireDirectionsSet(bool[] directions)
    {
        if (OnFireDirectionsSet != null)
            OnFireDirectionsSet(directions);
    }


    #region Health Control Methods/Mechanics
    /// <summary>
    /// Health, sail integrity and speed each send a single float as given. Whether it is an
    /// absolute value or a change is settled between sender and handlers.
    /// </summary>
    public static void PlayerHealthChanged(float amount)
    {
       if (OnPlayerHealthChanged != null)
            OnPlayerHealthChanged(amount);
    }

    public static void PlayerSailIntegrityChanged(float amount)
    {
        if (OnPlayerSailIntegrityChanged != null)
            OnPlayerSailIntegrityChanged(amount);
    }

	/// <summary>
	/// Forwards the value and max arguments in that order, as a float and an int.
	/// </summary>
	public static void PlayerCrewChanged(float value, int max)
	{
		if (OnPlayerCrewChanged != null)
			OnPlayerCrewChanged (value, max);
	}

    public static void PlayerSpeedChanged(float amount)
    {
        if (OnPlayerSpeedChanged != null)
            OnPlayerSpeedChanged(amount);
    }

    /// <summary>
    /// Forwards time first and remaining second, filling the two float slots of OnCooldownChanged.
    /// </summary>
    public static void CooldownChanged(float time, float remaining)
    {
        if (OnCooldownChanged != null)
            OnCooldownChanged(time, remaining);
    }

    public static void SailSpeed(int SailType, bool active)
    {
        if (OnSailSpeed != null)
            OnSailSpeed(SailType, active);
    }

    /// <summary>
    /// Raises OnPlayerDied, a separate event from OnPlayerKilled (raised by PlayerKilled), so
    /// listeners must subscribe to the one the sender actually uses.
    /// </summary>
    public static void PlayerDied()
    {
        if (OnPlayerDied != null)
            OnPlayerDied();
    }
    #endregion
    #region Pickup Methods

    public static void DropPickup(Vector3 position)
    {
        if (OnDropPickup != null)
            OnDropPickup(position);
    }

    public static void Pickup(PickupType type, float value)
    {
        if (OnPickup != null)
            OnPickup(type, value);
    }

    /// <summary>
    /// With no handler the action is never called, so a caller that collects amounts through it
    /// ends up with none.
    /// </summary>
    public static void RequestAmmoAmounts(Action<ProjectileType,int> action)
    {
        if (OnRequestAmmoAmounts != null)
            OnRequestAmmoAmounts(action);
    }

    /// <summary>
    /// Returns 0 when nothing subscribes. The caller therefore cannot tell an empty stock from an
    /// absent listener.
    /// </summary>
    public static int RequestAmmoAmount(ProjectileType type)
    {
        if (OnRequestAmmoAmount != null)
            return OnRequestAmmoAmount(type);
        return 0;
    }

    public static void AmmoUsed(ProjectileType type, int value)
    {
        if (OnAmmoUsed != null)
            OnAmmoUsed(type, value);
    }
    #endregion
    #region Loot Methods
    public static void PlayerLootEnter()
    {
        if (OnPlayerLootEnter != null)
            OnPlayerLootEnter();
    }

    public static void PlayerLootExit()
    {
        if (OnPlayerLootExit != null)
            OnPlayerLootExit();
    }

    public static void ShowLoot()
    {
        if (OnShowLoot != null)
            OnShowLoot();
    }
    /// <summary>
    /// Falls back to null, not an empty array, so callers must check for null before iterating the
    /// result.
    /// </summary>
    public static InventoryItem[] RequestObtainedLoot()
    {
        if (OnRequestObtainedLoot != null)
            return OnRequestObtainedLoot();

        return null;
    }

    public static void PlayerTreasureEnter()
    {
        if (OnPlayerTreasureEnter != null)
            OnPlayerTreasureEnter();
    }

    public static void PlayerTreasureExit()
    {
        if (OnPlayerTreasureExit != null)
            OnPlayerTreasureExit();
    }

    public static void ShowTreasure()
    {
        if (OnShowTreasure != null)
            OnShowTreasure();
    }

    public static void HideTreasure()
    {
        if (OnHideTreasure != null)
            OnHideTreasure();
    }
    #endregion
    #region Spawner Methods
    /// <summary>
    /// Same pass-through as RequestSpawnProjectile: returns the handler's GameObject, or null when
    /// no spawner subscribes.
    /// </summary>
    public static GameObject RequestEnemy(GameObject enemy)
    {
        if (OnRequestEnemy != null)
            return OnRequestEnemy(enemy);

        return null;
    }

    public static void ShipRecycle(Transform ship)
    {
        if (OnShipRecycle != null)
            OnShipRecycle(ship);
    }

    /// <summary>
    /// Becoming visible and becoming invisible are separate events. A listener that tracks
    /// visibility has to subscribe to both to keep its state consistent.
    /// </summary>
    public static void ShipBecameVisible(Transform enemy)
    {
        if (OnShipBecameVisible != null)
            OnShipBecameVisible(enemy);
    }

    public static void ShipBecameInvisible(Transform enemy)
    {
        if (OnShipBecameInvisible != null)
            OnShipBecameInvisible(enemy);
    }
    #endregion
    #region Combat Methods
    public static void EnemyHit(Transform enemy)
    {
        if (OnEnemyHit != null)
            OnEnemyHit(enemy);
    }

    /// <summary>
    /// PreKillPlayer and PlayerKilled are raised by separate calls, and this class imposes no order
    /// between them.
    /// </summary>
    public static void PreKillPlayer()
    {
        if (OnPreKillPlayer != null)
            OnPreKillPlayer();
    }

    public static void PlayerKilled()
    {
        if (OnPlayerKilled != null)
            OnPlayerKilled();
    }

    public static void EnemyKilled(Transform tr)
    {
        if (OnEnemyKilled != null)
            OnEnemyKilled(tr);
    }

    public static void AllyKilled(Transform tr)
    {
        if (OnAllyKilled != null)
            OnAllyKilled(tr);
    }
    #endregion
    #region Wave Methods
    /// <summary>
    /// The wave index is forwarded unchanged to start, clear and fail handlers alike.
    /// </summary>
    public static void WaveStart(int index)
    {
        if (OnWaveStart != null)
            OnWaveStart(index);
    }

    public static void WaveClear(int index)
    {
        if (OnWaveClear != null)
            OnWaveClear(index);
    }
    public static void WaveFailed(int index)
    {
        if (OnWaveFailed != null)
            OnWaveFailed(index);
    }

    public static void WaveClearAnimationFinished()
    {
        if (OnWaveClearAnimationFinished != null)
            OnWaveClearAnimationFinished();
    }

    public static void WaveFailAnimationFinished()
    {
        if (OnWaveFailAnimationFinished != null)
            OnWaveFailAnimationFinished();
    }
    public static void EmergencyRepairShip()
    {
        if (OnEmergencyRepairShip != null)
            OnEmergencyRepairShip();
    }

    public static void RestartEndless()
    {
        if (OnRestartEndless != null)
            OnRestartEndless();
    }
    #endregion

    #region Mission Methods
    /// <summary>
    /// Each order method raises its own parameterless event, and nothing records which order was
    /// given last.
    /// </summary>
    public static void OrderAttack()
    {
        if (OnOrderAttack != null)
            OnOrderAttack();
    }

    public static void OrderFollow()
    {
        if (OnOrderFollow != null)
            OnOrderFollow();
    }

    public static void OrderStay()
    {
        if (OnOrderStay != null)
            OnOrderStay();
    }

    public static void OrderTakeCommand()
    {
        if (OnOrderTakeCommand != null)
            OnOrderTakeCommand();
    }
	#endregion

    #region Camera
    public static void RegisterCameraPoint(Transform tr)
    {
        if (OnRegisterCameraPoint != null)
            OnRegisterCameraPoint(tr);
    }

    /// <summary>
    /// Raises OnRequestRotateControlSetup. Unlike GetMovementControl it has no fallback, so with no
    /// handler the callback is never invoked.
    /// </summary>
    public static void GetCameraControl(Action<int> callback)
    {
        if (OnRequestRotateControlSetup != null)
            OnRequestRotateControlSetup(callback);
    }

    /// <summary>
    /// Raises OnRotateControlSetupChanged, the counterpart of the request event used by
    /// GetCameraControl.
    /// </summary>
    public static void SetCameraControl(int controls)
    {
        if (OnRotateControlSetupChanged != null)
            OnRotateControlSetupChanged(controls);
    }
    #endregion

    #region Misc..
    public static void LoadScene()
    {
        if (OnLoadScene != null)
            OnLoadScene();
    }

    /// <summary>
    /// ApplicationQuit, ApplicationPause and ApplicationLostFocus carry no flag. Through these
    /// events alone, handlers cannot tell pausing from resuming or losing focus from regaining it.
    /// </summary>
    public static void ApplicationQuit()
    {
        if (OnApplicationQuit != null)
            OnApplicationQuit();
    }

    public static void ApplicationPause()
    {
        if (OnApplicationPaused != null)
            OnApplicationPaused();
    }

    public static void ApplicationLostFocus()
    {
        if (OnApplicationLostFocus != null)
            OnApplicationLostFocus();
    }

    public static void SaveIAPPurchase()
    {
        if (OnSaveIAPPurchase != null)
            OnSaveIAPPurchase();
    }

    /// <summary>
    /// MissionWon and MissionLost raise different events from MissionComplete and MissionFail, so a
    /// listener must subscribe to the pair its sender uses.
    /// </summary>
    public static void MissionWon()
    {
        if (OnMissionWon != null)
            OnMissionWon();
    }

    public static void MissionLost()
    {
        if (OnMissionLost != null)
            OnMissionLost();
    }

    public static void SessionStart()
    {
        if (OnSessionStart != null)
            OnSessionStart();
    }

    public static void ReturnToHub()
    {
        if (OnReturnToHub != null)
            OnReturnToHub();
    }

    public static void LanguageChanged()
    {
        if (OnLanguageChanged != null)
            OnLanguageChanged();
    }
    #endregion

    #region Settings
    /// <summary>
    /// Unlike the other callback requests, this one answers even with no subscriber. It then
    /// invokes the callback synchronously with 1 before returning, so a null callback throws
    /// NullReferenceException.
    /// </summary>
    public static void GetMovementControl(Action<int> callback)
    {
        if (OnMovementControlSetup != null)
            OnMovementControlSetup(callback);
        else
            callback(1);
    }

    /// <summary>
    /// Raises OnMovementSetupChanged, not the OnMovementControlSetup event that GetMovementControl
    /// queries.
    /// </summary>
    public static void SetMovementControl(int controls)
    {
        if (OnMovementSetupChanged != null)
            OnMovementSetupChanged(controls);
    }
    #endregion
    #endregion
}
