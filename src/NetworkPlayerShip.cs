/*
 * A networked ship controller whose movement is driven by input events and by real-time sync
 * messages. The locally owned ship (the master) applies sail and steering input through
 * UpdateSailsAndSteering and sends its state from Update via SyncMasterShip. Remote copies store
 * incoming states in OnSync, keyed by the sender's tick counter, and replay them in FixedUpdate
 * through SyncRemoteShipState. Start sets the state to Spectator, OnSpawn loads the stats and
 * moves it to Alive, and a fatal OnDamage moves it to Dying and then to Dead. FixedUpdate, Update
 * and the input handlers do nothing unless the ship is Alive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GameSparks;
using GameSparks.Core;
using GameSparks.RT;
using DaldeRio.Networking;
using UnityEngine;
using WelbeVel;
using WelbeVel.Audio;
using WelbeVel.UI;
using WelbeVel.Utility;

public class NetworkPlayerShip : PlayerController, INetworkShipController
{
    public enum PlayerState
    {
        None,
        Spectator, //Does not control any ship, Waiting for new ship to spawn
        Dead, //Ship died, wait for user choice
        Dying,
        Alive
    };

    public GameObject DestroyedEffect;

    /// <summary>
    /// The two *_TYPE values index the sail animators and the sailType argument of OnToggleSails.
    /// FIRST_SAIL and SECOND_SAIL are bit flags combined in _curSailState, so a mask of 3 means
    /// both sails are lowered.
    /// </summary>
    private const int FIRST_SAIL_TYPE = 0;
    private const int SECOND_SAIL_TYPE = 1;
    private const byte FIRST_SAIL = 1;
    private const byte SECOND_SAIL = 2;
    /// <summary>
    /// Countdown in seconds until the next SyncMasterShip call. It starts at 0, so the first Alive
    /// frame sends at once.
    /// </summary>
    private float _curSyncTime;
    private NetworkGameObject _networkGameObject;
    private GameSparksNetworkPlayer _owner;
    private GSData _stats;

    private float _curSteeringInput;
    private byte _curSailState;
    /// <summary>
    /// Number of shots left before the fire yell is forced to play again.
    /// </summary>
    private int _fireCounter;
    private bool _isMaster;
    private long _sendTime;
    private PlayerState _playerState = PlayerState.None;
    private object[] _syncData;

    [SerializeField] private float _damage = 1.0f;
    [SerializeField] private float _delayBetweenSync = 0.2f;

    /// <summary>
    /// Delay in seconds by which remote playback trails the newest sender tick. With a
    /// fixedDeltaTime of 0.02 this is 10 ticks.
    /// </summary>
    private const float SHIP_STATE_SYNC_DELAY = 0.2f;
    /// <summary>
    /// Buffered remote states keyed by the sender's tick counter. Each tick holds at most one
    /// state, and the one with the newer timestamp wins.
    /// </summary>
    private Dictionary<long, RemoteShipState> remoteShipStates = new Dictionary<long, RemoteShipState>();
    /// <summary>
    /// The last state applied to a remote ship. OnSync rejects packets whose timestamp is not newer
    /// than this one.
    /// </summary>
    private RemoteShipState lastSyncedShipState;

    /// <summary>
    /// Smallest local-minus-remote timestamp gap seen so far. Starting at long.MaxValue means the
    /// first packet always realigns fixedUpdateCounter; later packets realign it only when they
    /// arrive with less lag.
    /// </summary>
    private long remoteTimestampDiff = long.MaxValue;
    /// <summary>
    /// Tick count of this ship. The master sends it in each sync, and remote copies use it as the
    /// playback position in the sender's tick numbering.
    /// </summary>
    private long fixedUpdateCounter = 0;

    public PlayerState GetPlayerState
    {
        get { return _playerState; }
    }

    public bool IsMaster
    {
        get { return _isMaster; }
        set { _isMaster = value; }
    }

    /// <summary>
    /// Returns an empty string when no NetworkGameObject is attached. Assignments are ignored.
    /// </summary>
    public string GetNetworkID
    {
        get
        {
            if (_networkGameObject != null)
            {
                return _networkGameObject.ID;
            }

            return string.Empty;
        }
        set { }
    }

    public string GetPlayerID
    {
        get
        {
            if (_owner != null)
            {
                return _owner.GlobalUserId;
            }
            
            return string.Empty;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        ShipSaveStats = ShipStats.CreateDefaultShipsStats(false); //Set default ship stats
    }

    /// <summary>
    /// Reads the owner and its "Stats" block from the owner's script data. The cast requires the
    /// owner to be a GameSparksNetworkPlayer.
    /// </summary>
    private void NetworkAwake()
    {
        TryToInitNetworkGameObject();
        if (_networkGameObject != null)
        {
            _networkGameObject.enabled = true;
            _owner = (GameSparksNetworkPlayer)_networkGameObject.Owner;
            _stats = _owner.ScriptData.GetGSData("Stats");
        }
    }

    protected override void Start()
    {
        base.Start();

        EventManager.NetworkPlayerSpawned(transform);

        // The ship stays a Spectator until OnSpawn makes it Alive.
        _playerState = PlayerState.Spectator;
    }

    /// <summary>
    /// SetAsMaster calls this, so only the master ship reacts to local input events.
    /// </summary>
    public void SubscribeToLocalInputEvents()
    {
        EventManager.OnFireInput += OnFireInput;
        EventManager.OnCameraYawChanged += OnCameraYawChanged;
        EventManager.OnSteeringWheelReleased += OnSteeringWheelReleased;
        EventManager.OnSailSpeed += OnToggleSails;
        EventManager.OnNetworkPlayerReceivedDamage += OnNetworkPlayerDamageReceived;
        EventManager.OnBrakeInputChanged += OnBrakeInputChanged;
        EventManager.OnSteeringInputChanged += OnSteeringInputChanged;
        EventManager.OnThrottleInputChanged += OnThrottleInputChanged;
    }

    private void UnsubscribeFromEvents()
    {
        EventManager.OnFireInput -= OnFireInput;
        EventManager.OnCameraYawChanged -= OnCameraYawChanged;
        EventManager.OnSteeringWheelReleased -= OnSteeringWheelReleased;
        EventManager.OnSailSpeed -= OnToggleSails;
        EventManager.OnNetworkPlayerReceivedDamage -= OnNetworkPlayerDamageReceived;
        EventManager.OnBrakeInputChanged -= OnBrakeInputChanged;
        EventManager.OnSteeringInputChanged -= OnSteeringInputChanged;
        EventManager.OnThrottleInputChanged -= OnThrottleInputChanged;
    }

    /// <summary>
    /// Spawns the model named by the SelectedShip enum value, which must be present because .Value
    /// is read. Missing Speed or Health stats fall back to 15 and 10.
    /// </summary>
    private void SetShipStats()
    {
        SpawnShip(((ShipType) _owner.ScriptData.GetInt("SelectedShip").Value).ToString());
        Speed = _stats.GetFloat("Speed") ?? 15.0f;
        var startHealth = _stats.GetFloat("Health") ?? 10.0f;
        health = GetComponent<Health>();
        health.StartHealth = startHealth;
        health.ResetHealth();
        Debug.Log("Speed is: " + Speed);
        Debug.Log("Health is: " + startHealth);
    }

    protected override void InitializeShip(ShipObject obj)
    {
        InitHealth(0.0f, 0.0f);
        base.InitializeShip(obj);
        
        if (ShipInfo != null)
        {
            ShipInfo.SetSails(Faction);
        }

        availableDirections[0] = false;
        availableDirections[2] = false;

        Rigidbody.centerOfMass = Vector3.zero;
        Rigidbody.inertiaTensorRotation = Quaternion.identity;
    }

    protected override void GetGunValues(int gunCount, out float damage, out float fireRate, out float range)
    {
        // Fallbacks are damage 1 and reload 2. The reload value is also stored in the fireRate
        // field, which OnFireInput uses as the cooldown in seconds. Range is fixed at 400.
        damage = _stats.GetFloat("Damage") ?? 1.0f;
        fireRate = _stats.GetFloat("ReloadSpeed") ?? 2.0f;
        this.fireRate = fireRate;

        range = 400.0f;
    }

    /// <summary>
    /// Returns 0 when a guard fails or no state is due. Otherwise it applies the newest buffered
    /// tick that is at most one ahead of the counter, then returns that tick. Example: counter 100
    /// with ticks 95, 101 and 110 buffered applies 101, removes 95 and 101, and leaves the counter
    /// at 101.
    /// </summary>
    private long SyncRemoteShipState()
    {
        if (_playerState != PlayerState.Alive)
        {
            Debug.LogError("SyncRemoteShipState called for ship that is not alive");
            return 0;
        }
        if (IsMaster)
        {
            Debug.LogError("SyncRemoteShipState called for local ship");
            return 0;
        }
        if (!Time.inFixedTimeStep)
        {
            Debug.LogError("SyncRemoteShipState called outside the FixedUpdate");
            return 0;
        }

        if (remoteShipStates.Count <= 0)
        {
            return 0;
        }

        List<long> shipStatesToApply =
            remoteShipStates.Keys.Where(counter => counter <= fixedUpdateCounter + 1).ToList();
        if (shipStatesToApply.Count <= 0)
        {
            return 0;
        }

        // Older due states are dropped without ever being applied. Only the newest one matters.
        lastSyncedShipState = remoteShipStates[shipStatesToApply.Max()];

        UpdateSailsAndSteering(lastSyncedShipState.currentSteeringInput, lastSyncedShipState.currentSailState);
        Rigidbody.position = lastSyncedShipState.position;
        Rigidbody.rotation = lastSyncedShipState.rotation;
        currentSpeed = lastSyncedShipState.currentSpeed;
        desiredRotation = lastSyncedShipState.desiredRotation;
        currentRotation = lastSyncedShipState.currentRotation;

        // Applying the snapshot counts as one tick.
        ++fixedUpdateCounter;

        for (int i = 0; i < shipStatesToApply.Count; ++i)
        {
            remoteShipStates.Remove(shipStatesToApply[i]);
        }

        return lastSyncedShipState.fixedUpdateCounter;
    }
        
    /// <summary>
    /// Without an applied state, one tick is simulated. When a state was applied, its tick is never
    /// beyond the already advanced counter, so the count is at most -1 and the loop is skipped.
    /// Example: tick 101 with counter 101 gives 101 - 102 = -1.
    /// </summary>
    protected override void FixedUpdate()
    {
        if (_playerState != PlayerState.Alive)
        {
            return;
        }

        long shipStatesToSimulateCount = 1;
        if (!IsMaster)
        {
            long fixedUpdateCounterFromState = SyncRemoteShipState();
            if (fixedUpdateCounterFromState > 0)
            {
                shipStatesToSimulateCount = fixedUpdateCounterFromState - (fixedUpdateCounter + 1);
            }
        }

        for (int dummy = 0; dummy < shipStatesToSimulateCount; ++dummy)
        {
            Navigation();
            // Moves along the ship's forward axis by currentSpeed per fixed step, then adds the
            // yaw change from currentRotation.
            Rigidbody.position += Rigidbody.rotation * Vector3.forward * currentSpeed * Time.deltaTime;
            Rigidbody.rotation = Quaternion.Euler(Rigidbody.rotation.eulerAngles +
                                                  new Vector3(0.0f, (currentRotation * Time.deltaTime), 0.0f));
            ++fixedUpdateCounter;
        }
    }

    protected override void Update()
    {
        if (_playerState != PlayerState.Alive)
        {
            return;
        }
        // Runs on every Alive ship, but SyncMasterShip only sends for the owner. Sends happen
        // every _delayBetweenSync seconds, 0.2 by default.
        if (_curSyncTime <= 0)
        {
            SyncMasterShip();
            _curSyncTime = _delayBetweenSync;
        }
        else
        {
            _curSyncTime -= Time.deltaTime;
        }
    }

    public void SetAsMaster()
    {
        SubscribeToLocalInputEvents();
        IsMaster = true;
    }

    protected override void Navigation()
    {
        if (!Time.inFixedTimeStep)
        {
            Debug.LogError("Navigation(deltaTime) must be called only from FixedUpdate()");
            return;
        }

        // Brake subtracts from throttle. Example: Speed 15, speedIncrease 0, speedModifier 1,
        // throttle 0.5 and no brake give a desired speed of 7.5.
        float desiredSpeed = (Speed + speedIncrease)* speedModifier * (throttleInput + -brakeInput);
        if (Mathf.Abs(currentSpeed - desiredSpeed) > Mathf.Epsilon)
        {
            float acceleration = Acceleration;

            // Slowing down without the brake uses half the acceleration, so the ship coasts down
            // more gently.
            if (currentSpeed > desiredSpeed && Mathf.Abs(brakeInput) < Mathf.Epsilon)
            {
                acceleration = Acceleration / 2.0f;
            }

            currentSpeed = Mathf.MoveTowards(currentSpeed, desiredSpeed, Time.deltaTime * acceleration);
            OnSpeedChanged();
        }

        // Sway is the speed as a fraction of the top speed. It is NaN only for 0/0, which is
        // treated as standing still.
        float sway = currentSpeed / (Speed * speedModifier);
        if (float.IsNaN(sway))
        {
            sway = 0.0f;
        }
        // Turning keeps at least 40% strength even at rest. Example: currentSpeed 3 of 15 gives
        // sway 0.2 and a multiplier of 0.6. The direction flips when sailing backwards.
        float swayMulti = Mathf.Clamp01(0.4f + Mathf.Abs(sway));
        desiredRotation = RotationSpeed * steerInput * swayMulti * (sway < 0.0f ? -1 : 1);

        if (Mathf.Abs(desiredRotation - currentRotation) > Mathf.Epsilon)
        {
            currentRotation = Mathf.MoveTowards(currentRotation, desiredRotation, Time.deltaTime * RotationSpeed);
        }
    }

    /// <summary>
    /// Network ships go on the Enemy layer, and their mesh gets an IsShipVisible component.
    /// </summary>
    protected override void SetShipLayer(GameObject go)
    {
        go.SetLayerRecursively(LayerMask.NameToLayer("Enemy"));
        go.GetComponent<ShipInfo>().MeshRenderer.gameObject.AddComponent<IsShipVisible>();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        UnsubscribeFromEvents();
        EventManager.NetworkPlayerDestroyed(transform);
    }

    protected override void OnRamCollisionEvent(Collision col, Vector3 point)
    {

    }

    public void TryToInitNetworkGameObject()
    {
        _networkGameObject = GetComponent<NetworkGameObject>();
    }

    private void UpdateSailsAndSteering(float steeringInput, byte sailsState)
    {
        if (_playerState != PlayerState.Alive)
        {
            return;
        }

        UpdateSailState(sailsState);
        steerInput = steeringInput;
        _curSteeringInput = steeringInput;
    }

    private void SyncMasterShip()
    {
        if (_networkGameObject != null && _networkGameObject.IsOwner())
        {
            // OnSync reads the timestamp at key 2 and the tick at key 3, then the remaining fields
            // from key 4 in this exact order, so their order here must match. Only x, z and yaw
            // are sent; the y position stays local.
            _syncData = new object[]
            {
                _networkGameObject.ID,
                fixedUpdateCounter,
                _curSteeringInput,
                _curSailState,
                Rigidbody.position.x,
                Rigidbody.position.z,
                Rigidbody.rotation.eulerAngles.y,
                currentSpeed,
                desiredRotation,
                currentRotation
            };

            NetworkGameHandler.Instance.SendMessageToServer((int)MessageRT.ActionMessage.Sync, false, _syncData);
        }
    }

    /// <summary>
    /// The whole packet is dropped if any field is missing. The master snaps to the received state,
    /// while remote copies buffer it for playback in FixedUpdate.
    /// </summary>
    public void OnSync(RTData data)
    {
        long? timestamp = data.GetLong(2u);
        long? tickIndex = data.GetLong(3u);
        float? currentSteeringInput = data.GetFloat(4u);
        byte? currentSailState = (byte?)data.GetInt(5u);
        float? positionX = data.GetFloat(6u);
        float? positionZ = data.GetFloat(7u);
        float? rotationY = data.GetFloat(8u);
        float? currentSpeed = data.GetFloat(9u);
        float? desiredRotation = data.GetFloat(10u);
        float? currentRotation = data.GetFloat(11u);
        if (!timestamp.HasValue || !tickIndex.HasValue || !currentSteeringInput.HasValue ||
            !currentSailState.HasValue ||
            !positionX.HasValue || !positionZ.HasValue || !rotationY.HasValue || !currentSpeed.HasValue ||
            !desiredRotation.HasValue || !currentRotation.HasValue)
        {
            Debug.LogError("OnSync - missing data in received packet");

            return;
        }

        if (IsMaster)
        {
            // The comparison log is written only in the editor. It shows how far the local
            // simulation drifted from the received state.
            if (Application.isEditor)
            {
                float positionDiff = Vector3.Distance(Rigidbody.position, new Vector3(positionX.Value, Rigidbody.position.y, positionZ.Value));
                float rotationDiff = Quaternion.Angle(Rigidbody.rotation,Quaternion.Euler(0.0f, rotationY.Value, 0.0f));
                Debug.LogFormat("OnSync - syncing master ship, local position = {0}, local rotation = {1}, remote position = {2}, remote rotation = {3}, position diff = {4}, rotation diff = {5}", Rigidbody.position, Rigidbody.rotation.eulerAngles, new Vector3(positionX.Value, Rigidbody.position.y, positionZ.Value), Quaternion.Euler(0.0f, rotationY.Value, 0.0f).eulerAngles, positionDiff, rotationDiff);
            }
            UpdateSailsAndSteering(currentSteeringInput.Value, currentSailState.Value);
            this.currentSpeed = currentSpeed.Value;
            this.desiredRotation = desiredRotation.Value;
            this.currentRotation = currentRotation.Value;
            Rigidbody.position = new Vector3(positionX.Value, Rigidbody.position.y, positionZ.Value);
            Rigidbody.rotation = Quaternion.Euler(0.0f, rotationY.Value, 0.0f);
        }
        else
        {
            // Packets not newer than the last applied state are stale and ignored.
            if (lastSyncedShipState != null && timestamp.Value <= lastSyncedShipState.timestamp)
            {
                return;
            }

            var remoteTimestampDiff =
                NetworkGameHandler.Instance.GetTimeStamp() - timestamp
                .Value;
            if (this.remoteTimestampDiff > remoteTimestampDiff)
            {
                this.remoteTimestampDiff = remoteTimestampDiff;
                // Sets playback to trail the sender. Example: tick 500 with fixedDeltaTime 0.02
                // gives 500 - 10 = 490, so buffered states come due about 0.2 seconds later.
                fixedUpdateCounter = tickIndex.Value -
                                      Mathf.RoundToInt(SHIP_STATE_SYNC_DELAY / Time.fixedDeltaTime);
            }

            RemoteShipState remoteShipState = new RemoteShipState();
            remoteShipState.timestamp = timestamp.Value;
            remoteShipState.fixedUpdateCounter = tickIndex.Value;
            remoteShipState.currentSteeringInput = currentSteeringInput.Value;
            remoteShipState.currentSailState = currentSailState.Value;
            // Keeps this ship's own y position, because packets carry only x and z.
            remoteShipState.position = new Vector3(positionX.Value, Rigidbody.position.y, positionZ.Value);
            remoteShipState.rotation = Quaternion.Euler(0.0f, rotationY.Value, 0.0f);
            remoteShipState.currentSpeed = currentSpeed.Value;
            remoteShipState.desiredRotation = desiredRotation.Value;
            remoteShipState.currentRotation = currentRotation.Value;

            // For duplicate ticks, the state with the newer timestamp replaces the buffered one.
            if (!remoteShipStates.ContainsKey(remoteShipState.fixedUpdateCounter) ||
                remoteShipStates[remoteShipState.fixedUpdateCounter].timestamp < remoteShipState.timestamp)
            {
                remoteShipStates[remoteShipState.fixedUpdateCounter] = remoteShipState;
            }
        }
    }

    /// <summary>
    /// Places the ship at (x, 0, z) with yaw taken from data.y. The steering reset runs before the
    /// state change, so on the first spawn it returns early while the ship is still a Spectator.
    /// </summary>
    public void OnSpawn(Vector3 data)
    {
        _transform.position = new Vector3(data.x, 0.0f, data.z);
        _transform.localEulerAngles = new Vector3(0.0f, data.y, 0.0f);
        UpdateSailsAndSteering(0.0f, 0);
        
        // Only a Spectator becomes Alive and loads its stats. A ship in any other state is just
        // moved. Only the owner registers as the player.
        if (_playerState == PlayerState.Spectator)
        {
            SetShipStats();
            _playerState = PlayerState.Alive;
            if (_networkGameObject.IsOwner())
            {
                EventManager.RegisterPlayer(transform);
            }
        }
    }

    public void OnFire(RTData data)
    {
        // Stores the received direction in curFireDirection before firing. Key 2 must hold an int.
        curFireDirection = (SlotType)data.GetInt(2u).Value;
        base.FireCommand(curFireDirection);
        Debug.Log("Received fire input from server!");
    }

    /// <summary>
    /// The parameter shadows the field, so this overload leaves curFireDirection unchanged.
    /// </summary>
    public void OnFire(SlotType curFireDirection)
    {
        base.FireCommand(curFireDirection);
        Debug.Log("Received fire input from server!");
    }

    /// <summary>
    /// The received float is passed as the amount to TakeDamage. On death the ship turns Dying at
    /// once and Dead one second later, with the delay ignoring time scale. The owner then opens the
    /// score screen with selection 2.
    /// </summary>
    public void OnDamage(bool hasDied, float currentHealth)
    {
        health.TakeDamage(currentHealth, ProjectileType.Cannonball);

        if (hasDied)
        {
            Debug.Log("I have died: " + this.gameObject.name);
            _playerState = PlayerState.Dying;
            GameObject explosion = EventManager.RequestSpawnProjectile(DestroyedEffect);
            explosion.transform.position = this.Rigidbody.position;
            DOVirtual.DelayedCall(1f, () =>
            {
                _playerState = PlayerState.Dead;
                Debug.Log("Im dead now");
                Debug.Log("I'm the owner: " + _networkGameObject.IsOwner());
                if (_networkGameObject.IsOwner())
                {
                    MenuInfo menuInfo = MenuManager.Instance.OpenMenu("ScoreScreen", true, true);
                    if (menuInfo != null && menuInfo.MenuRect != null)
                    {
                        UISwitchMenu menu = menuInfo.MenuRect.GetComponent<UISwitchMenu>();
                        if (menu != null)
                        {
                            menu.SetSelection(2);
                        }
                    }
                }
               
            }, true);
        }
    }

    /// <summary>
    /// Each fire direction keeps the time it last fired, where 0 means never fired. A shot is
    /// allowed once fireRate seconds have passed. This sends a fire message instead of firing
    /// locally.
    /// </summary>
    protected override void OnFireInput()
    {
        if (_playerState != PlayerState.Alive)
        {
            return;
        }

        if (cooldowns[(int)curFireDirection] == 0 || cooldowns[(int)curFireDirection] + fireRate < Time.time)
        {
            cooldowns[(int)curFireDirection] = Time.time;
            NetworkGameHandler.Instance.SendMessageToServer((int)MessageRT.ActionMessage.Fire, true, new object[]{_networkGameObject.ID, (int)curFireDirection});
            EventManager.CooldownChanged(1.0f, fireRate);

            // Random.Range(0, 3) returns 0, 1 or 2, so the yell has a one-in-three chance, and it
            // always plays when the counter reaches zero. The counter is then reset to 3.
            if (_fireCounter <= 0 || UnityEngine.Random.Range(0, 3) == 0)
            {
                _fireCounter = 3;
                AudioManager.Instance.PlayOneShot(FireYell[UnityEngine.Random.Range(0, FireYell.Length)], 1.5f, SoundType.Voice, UnityEngine.Random.Range(0.95f, 1.05f));
            }
            else
            {
                _fireCounter--;
            }
        }

    }

    /// <summary>
    /// value[0] must be a boxed int holding the fire direction.
    /// </summary>
    private void OnFire(object[] value)
    {
        int curFireDirection = (int) value[0];
        FireCommand((SlotType) curFireDirection);

        if (_networkGameObject != null)
        {
            Debug.Log("NetworkShipController: Fire Input ! side: " + value[0] + " id:" + _networkGameObject.ID);
        }
    }

    protected override void OnSteeringInputChanged(float input)
    {
        // Rounds up to tenths, so 0.23 becomes 0.3 and -0.27 becomes -0.2. Only a change of more
        // than 0.01 is applied, which skips repeats of the same step.
        float sentSteerInput = Mathf.Ceil(input * 10.0f) / 10.0f;

        if(Mathf.Abs((sentSteerInput - _curSteeringInput)) > 0.01f)
        {
            UpdateSailsAndSteering(sentSteerInput, _curSailState);
        }
    }

    private void OnSteeringWheelReleased()
    {
        UpdateSailsAndSteering(0.0f, _curSailState);
    }

    /// <summary>
    /// Sets or clears the flag for the given sail. An unknown sail type yields flag 0, which leaves
    /// the mask unchanged.
    /// </summary>
    private void OnToggleSails(int sailType, bool active)
    {
        byte sailState = 0;
        if (sailType == FIRST_SAIL_TYPE)
        {
            sailState = FIRST_SAIL;
        }
        else if (sailType == SECOND_SAIL_TYPE)
        {
            sailState = SECOND_SAIL;
        }

        if (active)
        {
            _curSailState |= sailState;
        }
        else
        {
            _curSailState &= (byte) ~sailState;
        }

        UpdateSailsAndSteering(_curSteeringInput, _curSailState);
    }

    /// <summary>
    /// Both sails lowered gives throttle 1, neither gives 0, and exactly one gives 0.5. The mask is
    /// then stored as the current sail state.
    /// </summary>
    private void UpdateSailState(byte sailState)
    {
        bool firstSailLowered = ((sailState & FIRST_SAIL) != 0);
        bool secondSailLowered = ((sailState & SECOND_SAIL) != 0);

        if (ShipInfo != null)
        {
            ShipInfo.SailAnim[FIRST_SAIL_TYPE].SetBool("LowerSails", firstSailLowered);
            ShipInfo.SailAnim[SECOND_SAIL_TYPE].SetBool("LowerSails", secondSailLowered);
        }

        if (firstSailLowered && secondSailLowered)
        {
            throttleInput = 1.0f;
        }
        else if (!firstSailLowered && !secondSailLowered)
        {
            throttleInput = 0.0f;
        }
        else
        {
            throttleInput = 0.5f;
        }

        _curSailState = sailState;
    }

    protected override void OnThrottleInputChanged(float input)
    {
        // Maps throttle to a sail mask: above 0.5 lowers both sails (3), above 0 lowers the first
        // (1), and anything else raises both (0). A throttle of 0.5 therefore ends as
        // throttleInput 0.5.
        if (input > 0.5f)
        {
            _curSailState = 3;
        }
        else if (input > 0.0f)
        {
            _curSailState = 1;
        }
        else
        {
            _curSailState = 0;
        }

        UpdateSailsAndSteering(_curSteeringInput, _curSailState);
    }

    protected override void OnBrakeInputChanged(float input)
    {

    }

    /// <summary>
    /// The unboxing requires values[0] to be an int and values[1] a float. These match what
    /// OnNetworkPlayerDamageReceived sends.
    /// </summary>
    private void NetworkPlayerTakeDamage(object[] values)
    {
        ProjectileType type = (ProjectileType) (int) values[0];
        float damage = (float) values[1];
        Health.TakeDamage(damage, type);
    }

    /// <summary>
    /// Forwards the damage by RPC to NetworkPlayerTakeDamage, looked up by name, with the type cast
    /// to int.
    /// </summary>
    private void OnNetworkPlayerDamageReceived(NetworkGameObject player, ProjectileType type, float damage)
    {
        player.RpcCall("NetworkPlayerTakeDamage", (int)type, damage);
    }
}
