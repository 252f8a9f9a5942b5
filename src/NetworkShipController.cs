/*
 * Drives one ship in a networked match. On the master ship, local input events become steering,
 * sail and firing state, which are sent to the other copies through RPCs on the attached
 * NetworkGameObject. Remote copies apply the same state and snap their rigidbody to the received
 * position and yaw. Update advances speed and heading every frame. Every _delayBetweenSync seconds
 * it recomputes the steering target and, when this client owns the object, sends an unreliable
 * OnSync. Firing is throttled per side, plays a voice clip, and is mirrored to the other copies
 * with an OnFire RPC.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Audio;
using WelbeVel.Utility;
using DaldeRio.Networking;

public class NetworkShipController : CharacterShip, INetworkShipController {
	#region Variables

	/// <summary>
	/// Countdown in seconds until the next steering recompute and position sync.
	/// </summary>
	private float _curSyncTime;
	private SlotType _curFireDirection = SlotType.Front;
	private NetworkGameObject _networkGameObject;
	private float _curSteeringInput;
	/// <summary>
	/// Bit field of lowered sails: FIRST_SAIL is bit 1, SECOND_SAIL is bit 2.
	/// </summary>
	private byte _curSailState;

	private float _fireRate = 0;
	
	/// <summary>
	/// Number of shots left that may pass without a voice yell.
	/// </summary>
	private int _fireCounter;

	private bool _isMaster;

	public AudioClip[] FireYell;

	#endregion
	#region Member Variables

	[SerializeField]
	private float _damage = 1;
	[SerializeField]
	private float _delayBetweenSync = 0.2f;

	/// <summary>
	/// Returns an empty string until TryToInitNetworkGameObject has found a component; assigned
	/// values are ignored.
	/// </summary>
	public string GetNetworkID {
		get {
			if (_networkGameObject != null) {
				return _networkGameObject.ID;
			}
			return string.Empty;
		}
		set {
		}
	}

	protected override void Awake() {
		base.Awake();

		ShipSaveStats = ShipStats.CreateDefaultShipsStats(false);
		SpawnShip(ShipType.Blackbeard.ToString());
	}

	#endregion
	#region Player Input Events
	/// <summary>
	/// Called only from SetAsMaster, so ships that are not master get their state only from RPCs.
	/// </summary>
	public void SubscribeToLocalInputEvents() {
		EventManager.OnSteeringInputChanged += OnSteeringInputChanged;
		EventManager.OnFireInput += OnFireInput;
		EventManager.OnCameraYawChanged += OnCameraYawChanged;
		EventManager.OnSteeringWheelReleased += OnSteeringWheelReleased;
		EventManager.OnSailSpeed += OnToggleSails;
		EventManager.OnNetworkPlayerReceivedDamage += OnNetworkPlayerDamageReceived;
	}
	private void UnsubscribeFromEvents() {
		EventManager.OnSteeringInputChanged -= OnSteeringInputChanged;
		EventManager.OnFireInput -= OnFireInput;
		EventManager.OnCameraYawChanged -= OnCameraYawChanged;
		EventManager.OnSteeringWheelReleased -= OnSteeringWheelReleased;
		EventManager.OnSailSpeed -= OnToggleSails;
		EventManager.OnNetworkPlayerReceivedDamage -= OnNetworkPlayerDamageReceived;
	}
	private void OnDrawGizmosSelected() {
		var boxCol = GetComponent<BoxCollider>();
		if (boxCol != null) {
			Gizmos.color = Color.green;
			// Draws radius-5 spheres at the four bottom corners of the box collider.
			Gizmos.DrawSphere(transform.TransformPoint((boxCol.center + new Vector3(boxCol.size.x, -boxCol.size.y, boxCol.size.z) * 0.5f)), 5);
			Gizmos.DrawSphere(transform.TransformPoint((boxCol.center + new Vector3(-boxCol.size.x, -boxCol.size.y, boxCol.size.z) * 0.5f)), 5);
			Gizmos.DrawSphere(transform.TransformPoint((boxCol.center + new Vector3(-boxCol.size.x, -boxCol.size.y, -boxCol.size.z) * 0.5f)), 5);
			Gizmos.DrawSphere(transform.TransformPoint((boxCol.center + new Vector3(boxCol.size.x, -boxCol.size.y, -boxCol.size.z) * 0.5f)), 5);
		}
	}

	#endregion

	protected override void Update() {
		Navigation();

		// Because _curSyncTime starts at 0, the first frame syncs at once; after that, with a
		// delay of 0.2, it syncs about every 0.2 seconds.
		if (_curSyncTime <= 0) {
			NavigationControls();
			SyncRemoteShip();
			_curSyncTime = _delayBetweenSync;
		}
		else {
			_curSyncTime -= Time.deltaTime;
		}
	}
	private void SyncRemoteShip() {
		if (_networkGameObject != null && _networkGameObject.IsOwner()) {
			// Only x, z and yaw are sent; the receiver keeps its own height and pitch and roll.
			_networkGameObject.RpcCallUnreliable("OnSync", _curSteeringInput, _curSailState, Rigidbody.position.x, Rigidbody.position.z, Rigidbody.rotation.eulerAngles.y);
		}
	}
	private void NetworkAwake() {
		TryToInitNetworkGameObject();

		if (_networkGameObject != null) {
			_networkGameObject.enabled = true;
		}
	}

	protected override void InitializeShip(ShipObject obj) {
		InitHealth(0, 0);

		base.InitializeShip(obj);

		if (ShipInfo != null) {
			ShipInfo.SetSails(Faction);
		}
	}
	/// <summary>
	/// The slot is ignored; only whether the gun is below deck chooses between the two cannon
	/// prefabs.
	/// </summary>
	protected override UnityEngine.GameObject GetGunForSlot(SlotType slot, bool belowDeck) {
		GameObject gun = null;
		if (belowDeck) {
			gun = Database.Instance.GetGun("HullCannon").Prefab;
		}
		else {
			gun = Database.Instance.GetGun("DeckCannon").Prefab;
		}

		return gun;
	}

	protected override Fireable AddFireableComponent() {
		var firable = gameObject.AddComponent<PlayerFireable>();
		return firable;
	}
	protected override ProjectileType GetProjectileForSlot(SlotType slot) {
		var type = ProjectileType.Cannonball;
		return type;
	}
	protected override void GetGunValues(int gunCount, out float damage, out float fireRate, out float range) {
		// Example: _damage 1 with 4 guns gives 0.25 damage per gun, fire rate 2.5 + 2 = 4.5 and
		// range 400. The fire rate is also kept as the per-side cooldown used by OnFireInput.
		damage = _damage / gunCount;
		fireRate = 2.5f + ((float)gunCount * 0.5f);
		_fireRate = fireRate;
		range = 400;
	}

	#region Public
	public void SetAsMaster() {
		SubscribeToLocalInputEvents();

		IsMaster = true;
	}
	protected void NavigationControls() {
		// speedP is the fraction of top speed and is NaN when both values are zero, which becomes
		// 0. The turn factor is at least 0.4 and reaches 1 at 60% speed; for example, speedP 0.3
		// gives 0.7. Moving backward flips the steering sign.
		var speedP = currentSpeed / (Speed * speedModifier);

		if (float.IsNaN(speedP)) {
			speedP = 0;
		}

		var rotateSpeed = Mathf.Clamp01(0.4f + Mathf.Abs(speedP));

		desiredRotation = RotationSpeed * steerInput * rotateSpeed * (speedP == 0 ? 1 : Mathf.Sign(speedP));
	}

	protected override void Navigation() {
		var dt = Time.deltaTime;

		// Acceleration
		float speed = (Speed + speedIncrease) * speedModifier * (throttleInput + (-brakeInput));
		if (currentSpeed != speed) {
			var a = Acceleration;
			if (currentSpeed > speed && brakeInput == 0) {
				a = Acceleration / 2f;
			}
			currentSpeed = Mathf.MoveTowards(currentSpeed, speed, dt * a );
			OnSpeedChanged();
		}

		// Rotation
		if (desiredRotation != currentRotation) {
			currentRotation = Mathf.MoveTowards(currentRotation, desiredRotation, dt * RotationSpeed);
		}

		// Movement
		_rotation.x = _up.x * (dt * currentRotation);
		_rotation.y = _up.y * (dt * currentRotation);
		_rotation.z = _up.z * (dt * currentRotation);
		transform.Rotate(_rotation);

		
	}

	protected override void SetShipLayer(UnityEngine.GameObject go) {
		UtilityFunctions.SetLayerRecursively(go, UnityEngine.LayerMask.NameToLayer("Enemy"), -1);
	}
	#endregion
	#region Unity Callbacks
	protected override void OnDestroy() {
		base.OnDestroy();
		UnsubscribeFromEvents();
	}
	#endregion
	#region Collisions
	protected override void OnRamCollisionEvent(UnityEngine.Collision col, UnityEngine.Vector3 point) {
		// Do Nothing
	}

	#endregion
	#region Multiplayer

	public void TryToInitNetworkGameObject() {
		_networkGameObject = gameObject.GetComponent<NetworkGameObject>();
	}

	public bool IsMaster {
		get {
			return _isMaster;
		}
		set {
			_isMaster = value;
		}
	}

	private float[] _cooldowns = new float[4];
	private void OnFireInput() {
		// A side may fire if it has never fired (0) or if more than _fireRate seconds of unscaled
		// time have passed. Example: with a last shot at 10.0 and a rate of 4.5, the next shot
		// comes after 14.5.
		if (_cooldowns[(int)_curFireDirection] == 0 || _cooldowns[(int)_curFireDirection]+_fireRate < Time.unscaledTime) {
			_cooldowns[(int)_curFireDirection] = Time.unscaledTime;
			FireCommand(_curFireDirection);
			EventManager.CooldownChanged(1, _fireRate);

			// A yell plays when the counter is used up, or by a one-in-three chance. The counter
			// then resets to 3, so at most three silent shots follow each other, and the first
			// shot always yells.
			if (_fireCounter <= 0 || Random.Range(0, 3) == 0) {
				_fireCounter = 3;
				Singleton<AudioManager>.Instance.PlayOneShot(FireYell[UnityEngine.Random.Range(0, FireYell.Length)], 1.5f, SoundType.Voice, Random.Range(0.95f, 1.05f));

			}
			else {
				_fireCounter--;
			}
			// Other copies run FireCommand for the same side when the OnFire RPC reaches them.
			_networkGameObject.RpcCall("OnFire", (int)_curFireDirection);
		}
	}

	/// <summary>
	/// Sail type 0 maps to bit 1 and type 1 to bit 2. Lowering sets the bit with OR, and raising
	/// toggles it with XOR. The new state is applied at once through OnSyncLocal instead of waiting
	/// for the next periodic sync.
	/// </summary>
	private void OnToggleSails(int sailType, bool active) {
		if (sailType == FIRST_SAIL_TYPE) {
			if (active) {
				_curSailState = (byte)(_curSailState | FIRST_SAIL);
			}
			else {
				_curSailState = (byte)(_curSailState ^ FIRST_SAIL);
			}
		}
		if (sailType == SECOND_SAIL_TYPE) {
			if (active) {
				_curSailState = (byte)(_curSailState | SECOND_SAIL);
			}
			else {
				_curSailState = (byte)(_curSailState ^ SECOND_SAIL);
			}
		}

		OnSyncLocal(_curSteeringInput, _curSailState, Rigidbody.position.x, Rigidbody.position.z, Rigidbody.rotation.eulerAngles.y);
	}
	private void OnCameraYawChanged(float yaw) {
		// diff is the camera yaw relative to the hull, brought into 0–360. For example, camera 100
		// and hull 0 give 100, which is Right. Values in the gaps, such as exactly 45 or 130–135,
		// keep the previous direction.
		float diff = yaw - transform.localEulerAngles.y;
		if (diff < 0) {
			diff += 360;
		}

		if ((diff > 315 && diff <= 360) || (diff >= 0 && diff < 45)) {
			_curFireDirection = SlotType.Front;
		}
		else if (diff > 45 && diff < 130) {
			_curFireDirection = SlotType.Right;
		}
		else if (diff > 135 && diff < 220) {
			_curFireDirection = SlotType.Back;
		}
		else if (diff > 225 && diff < 310) {
			_curFireDirection = SlotType.Left;
		}

		if (firingConeFx != null) {
			firingConeFx.SetFadeValue(diff);
		}
	}
	private void OnSteeringInputChanged(float input) {
		// The input is added to the current steering and clamped to [-1, 1]; for example, 0.95 +
		// 0.2 gives 1. It is applied only if it differs from the last value by more than 0.01.
		var clampSteerInput = Mathf.Clamp(steerInput + input, -1, 1);
		if (Mathf.Abs(clampSteerInput - _curSteeringInput) > 0.01f) {
			OnSyncLocal(clampSteerInput, _curSailState, Rigidbody.position.x, Rigidbody.position.z, Rigidbody.rotation.eulerAngles.y);
		}
	}

	/// <summary>
	/// Every copy updates its sails and steering. Only copies that do not own the object recompute
	/// the turn target at once and snap x, z and yaw. With no NetworkGameObject, the ship behaves
	/// like the owner.
	/// </summary>
	private void OnSyncLocal(float steeringInput, byte sailsState, float positionX, float positionZ, float rotationY) {
		UpdateSailState(sailsState);

		steerInput = steeringInput;
		_curSteeringInput = steeringInput;

		if (_networkGameObject != null && !_networkGameObject.IsOwner()) {
			NavigationControls();
			Rigidbody.position = new Vector3(positionX, Rigidbody.position.y, positionZ);
			Rigidbody.rotation = Quaternion.Euler(Rigidbody.rotation.eulerAngles.x, rotationY, Rigidbody.rotation.eulerAngles.z);
		}
	}

	/// <summary>
	/// The payload order must match the arguments sent by SyncRemoteShip: steering, sail byte, x,
	/// z, yaw. Each value is unboxed directly, so any other type throws.
	/// </summary>
	private void OnSync(object[] values) {
		var steeringInput = (float)values[0];
		var sailsState = ((byte)values[1]);
		var positionX = (float)values[2];
		var positionZ = (float)values[3];
		var rotationY = (float)values[4];

		OnSyncLocal(steeringInput, sailsState, positionX, positionZ, rotationY);
	}

	private void OnSteeringWheelReleased() {
		// Steering is reset to 0 only when it is not already about zero, which avoids needless
		// updates.
		if (!Mathf.Approximately(steerInput, 0)) {
			OnSyncLocal(0, _curSailState, Rigidbody.position.x, Rigidbody.position.z, Rigidbody.rotation.eulerAngles.y);
		}
	}

	private void OnFire(object[] value) {
		var side = (int)value[0];

		FireCommand((SlotType)side);

		if (_networkGameObject != null) {
			UnityEngine.Debug.Log("NetworkShipController: Fire Input ! side: " + value[0] + " id:" + _networkGameObject.ID);
		}
	}
	/// <summary>
	/// Both sails lowered give full throttle, one gives 0.5 and none gives 0. The animators at
	/// indices 0 and 1 follow the two bits.
	/// </summary>
	private void UpdateSailState(byte sailState) {
		var isFirstSailActivated = ((sailState & FIRST_SAIL) != 0);
		var isSecondSailActivated = ((sailState & SECOND_SAIL) != 0);

		if (ShipInfo != null) {
			ShipInfo.SailAnim[0].SetBool("LowerSails", isFirstSailActivated);
			ShipInfo.SailAnim[1].SetBool("LowerSails", isSecondSailActivated);
		}

		if (isFirstSailActivated && isSecondSailActivated) {
			throttleInput = 1.0f;
		}
		else if (!isFirstSailActivated && !isSecondSailActivated) {
			throttleInput = 0.0f;
		}
		else {
			throttleInput = 0.5f;
		}
		_curSailState = sailState;
	}

	/// <summary>
	/// Expects an int projectile type and a float damage, in the order sent by
	/// OnNetworkPlayerDamageReceived.
	/// </summary>
	private void NetworkPlayerTakeDamage(object[] values) {
		var damageType = (ProjectileType)((int)values[0]);
		var damage = (float)values[1];
		Health.TakeDamage(damage, damageType);
	}

	private const byte FIRST_SAIL = 1;
	private const byte SECOND_SAIL = 2;
	private const int FIRST_SAIL_TYPE = 0;
	private const int SECOND_SAIL_TYPE = 1;

	/// <summary>
	/// Sends the damage as an RPC on the hit player's object, so its NetworkPlayerTakeDamage
	/// applies it there.
	/// </summary>
	private void OnNetworkPlayerDamageReceived(NetworkGameObject player, ProjectileType type, float damage) {
		player.RpcCall("NetworkPlayerTakeDamage", (int)type, damage);
	}

	private long sendTime;
	/// <summary>
	/// The latency probe bounces through TransmitTimeStamp to ReceiveTimeStamp. The time logged
	/// there is measured against the sendTime stored here, so it covers the round trip and is
	/// meaningful only on the instance that called SendTimeStamp.
	/// </summary>
	private void SendTimeStamp() {
		_networkGameObject.RpcCall("TransmitTimeStamp");
		this.sendTime = System.DateTime.Now.Ticks;
	}
	private void TransmitTimeStamp() {
		this._networkGameObject.RpcCall("ReceiveTimeStamp");
	}
	private void ReceiveTimeStamp() { 
		var myTimeSpan = System.TimeSpan.FromTicks(this.sendTime);
		var theirTimeSpan = System.TimeSpan.FromTicks(System.DateTime.Now.Ticks);
		var difference = theirTimeSpan.Subtract(myTimeSpan);

		UnityEngine.Debug.Log("Travel time: " + difference.TotalMilliseconds + " ms");
	}

	#endregion
}
