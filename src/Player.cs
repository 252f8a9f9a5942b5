/*
 * Drives the local player's ship. Start loads the account's chosen ship and applies upgrade values
 * to speed, health, crew and guns. The ship then reacts to global EventManager events for input,
 * pickups, hits, ammo and camera yaw. Camera yaw picks the firing side, and each side keeps its
 * own cooldown timestamp, which fire input checks before it fires and broadcasts the cooldown.
 * Enemies that enter and leave the firing cone trigger fill a list, and FixedUpdate uses it each
 * physics step to choose and announce the current target. Event handlers are added in OnEnable and
 * removed in OnDisable; cone listeners are added in InitializeShip and removed in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using WelbeVel;
using WelbeVel.Audio;
using WelbeVel.Utility;

public class Player : PlayerShip
{
    [Header("Sounds")]
    public AudioClip[] MainFire;
    public AudioClip[] FireYell;

    public AudioClip OpenSail;
    public AudioClip CloseSail;
    
    [Space]
    
    public AudioSource SailAudioSource;

    public PlayerShipData PlayerShipData { get; protected set; }
    
    /// <summary>
    /// Child GameObject holding the Cloth component, found once in InitializeShip and toggled by
    /// FlagReset.
    /// </summary>
    private GameObject flag = null;
    private float lastFade;
    private bool tweeningFade = false;

    private Transform curTarget;

    private float pullForce;
    private Vector3 whirlPoolPos;
    
    // Upgrades
    private bool fastReload = false;
    
    /// <summary>
    /// Assigning a new tween kills the one already stored, so at most one fade tween runs at a
    /// time.
    /// </summary>
    private Tween fadeTween
    {
        get { return ft; }
        set
        {
            if (ft != null) { ft.Kill();  }
            ft = value;
        }
    }

    private Tween ft;

    
    [HideInInspector]
    public float MaxCrew;
    /// <summary>
    /// Cached from GetGunValues and used as the base reload time, in seconds, by the cooldown
    /// checks.
    /// </summary>
    private float fireRate;

    private Transform selectedEnemy;


    /// <summary>
    /// Index into availableDirections and cooldowns; it changes only to a side the current ship has
    /// guns on.
    /// </summary>
    protected SlotType curFireDirection = SlotType.Left;
    /// <summary>
    /// -1 means no yaw has been handled yet, so the first yaw event always evaluates a side.
    /// </summary>
    private float lastYaw = -1;
    
    /// <summary>
    /// One flag per slot index, set true for each gun slot type the ship has.
    /// </summary>
    private bool[] availableDirections = new bool[5];

    private Transform lastTarget;

    private Transform lastDestroyedTarget;

    /// <summary>
    /// Unscaled time of the last shot per slot index; 0 means that slot never fired. Index 4 is the
    /// mortar's slot.
    /// </summary>
    private float[] cooldowns = new float[5];
    private MortarFireable mortarFireable;
    private int fireCounter = 0;
    private bool isMortar;
    private bool FirstTargetHasBeenSet;
    private bool shipSpottedPlayed;
    private int sound;
    private float[] _stats;
    /// <summary>
    /// Per cone enemy: x is its list index, y its squared distance and z the absolute dot product
    /// with the firing direction.
    /// </summary>
    private List<Vector3> IndexDistanceDot = new List<Vector3>();
    
    /// <summary>
    /// Enemies currently inside the firing cone trigger. It is cleared whenever the firing side
    /// changes.
    /// </summary>
    private List<Transform> enemiesInCone = new List<Transform>();

    public bool HasTarget
    {
        get { return enemiesInCone.Count > 0; }
    }

    /// <summary>
    /// True for two seconds after an enemy is hit, which stops SetTarget from replacing and
    /// announcing lastTarget.
    /// </summary>
    private bool ShowEnemyThatGotHit;
    private Transform camTransform;

    protected override void OnEnable()
    {
        base.OnEnable();
        SubscribeToLocalInputEvents();
        mortarFireable = GetComponent<MortarFireable>();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        UnsubscribeFromLocalInputEvents();
    }
    
    protected virtual void SubscribeToLocalInputEvents()
    {
        EventManager.OnPickup += EventManager_OnPickup;
        EventManager.OnRequestPlayer += EventManager_OnRequestPlayer;
        EventManager.OnCameraYawChanged += EventManager_OnCameraYawChanged;

        EventManager.OnEnemyKilled += OnEnemyExitedCone;
        EventManager.OnFireInput += EventManager_OnFireInput;
        EventManager.OnAmmoTypeChanged += EventManager_OnProjectileTypeChanged;
        EventManager.OnSailSpeed += SailSpeed;
        EventManager.OnPlayerHealthChanged += OnHit;
        EventManager.OnTargetChanged += EventManager_OnTargetChanged;
        EventManager.OnEnemyHit += EventManager_OnEnemyHit;

        EventManager.OnBrakeInputChanged += OnBrakeInputChanged;
        EventManager.OnSteeringInputChanged += OnSteeringInputChanged;
        EventManager.OnThrottleInputChanged += OnThrottleInputChanged;

        EventManager.OnCooldownChanged += EventManager_OnCooldownChanged;
    }

    protected virtual void UnsubscribeFromLocalInputEvents()
    {
        EventManager.OnPickup -= EventManager_OnPickup;
        EventManager.OnRequestPlayer -= EventManager_OnRequestPlayer;
        EventManager.OnCameraYawChanged -= EventManager_OnCameraYawChanged;

        EventManager.OnEnemyKilled -= OnEnemyExitedCone;
        EventManager.OnFireInput -= EventManager_OnFireInput;
        EventManager.OnAmmoTypeChanged -= EventManager_OnProjectileTypeChanged;
        EventManager.OnSailSpeed -= SailSpeed;
        EventManager.OnPlayerHealthChanged -= OnHit;
        EventManager.OnTargetChanged -= EventManager_OnTargetChanged;
        EventManager.OnEnemyHit -= EventManager_OnEnemyHit;

        EventManager.OnBrakeInputChanged -= OnBrakeInputChanged;
        EventManager.OnSteeringInputChanged -= OnSteeringInputChanged;
        EventManager.OnThrottleInputChanged -= OnThrottleInputChanged;

        EventManager.OnCooldownChanged -= EventManager_OnCooldownChanged;
    }

    protected override void OnDestroy()
    {
        if (firingConeFx != null)
        {
            firingConeFx.OnObjectEnteredTriggerEvent.RemoveListener(OnEnemyEnteredCone);
            firingConeFx.OnObjectExitedTriggerEvent.RemoveListener(OnEnemyExitedCone);
        }

        base.OnDestroy();
    }

    protected override void Start()
    {
        base.Start();
        SetupPlayerForAI();
        SpawnShip(Singleton<Database>.Instance.GetShip(Singleton<Account>.Instance.CurrentShipId.Property).ID);
        SetShipStats();

        EventManager.RegisterPlayer(transform);
        
        fastReload = Singleton<PowerUpsManager>.Instance.HasActivePowerUp(PowerUpType.FasterReload);
    }

    /// <summary>
    /// Refills the cone graphic to full, then drains it to empty over the remaining seconds.
    /// </summary>
    private void EventManager_OnCooldownChanged(float time, float remaining)
    {
        firingConeFx.SetFill(1);
        firingConeFx.DoFill(0, remaining);
    }

    /// <summary>
    /// A nonzero force makes FixedUpdate use the pull update toward pos instead of normal movement;
    /// ResetSpeed sets it back to 0.
    /// </summary>
    public void SetPullForce(float force, Vector3 pos)
    {
        pullForce = force;
        whirlPoolPos = pos;
    }

    /// <summary>
    /// The first hit only caches the main camera; shaking starts from the next hit.
    /// </summary>
    void OnHit(float health)
    {
        if (camTransform != null)
        {
            camTransform.DOShakePosition(0.7f, 0.6f, 7);
        }
        else
        {
            GetCam();
        }
    }

    void GetCam()
    {
        camTransform = Camera.main.transform;
    }
    /// <summary>
    /// An externally chosen target is adopted at once only while no enemy is in the cone; otherwise
    /// FixedUpdate picks from the cone.
    /// </summary>
    void EventManager_OnTargetChanged(Transform item)
    {
        if (item != null)
        {
            lastTarget = item;
            if (enemiesInCone.Count == 0)
                SetTarget(item);
        }
    }

    /// <summary>
    /// Target selection runs every physics step. With no cone enemies it asks EventManager for the
    /// best visible target; with one or more it picks from the cone through SetSelectedEnemy.
    /// </summary>
    protected override void FixedUpdate()
    {
        if (pullForce == 0)
            base.FixedUpdate();
        else
            base.FixedPullForceUpdate(pullForce, whirlPoolPos, transform.position);

        // only executed at the beginning of the game, until a first target is known
        if (!FirstTargetHasBeenSet)
        {
            // Until some target has been stored in lastTarget, the best visible target is
            // requested each step.
            if (lastTarget == null)
                EventManager.RequestBestVisibleTarget(SetTarget);
            else
            {
                FirstTargetHasBeenSet = true;
            }
        }

        if (FirstTargetHasBeenSet)
        {
            if (enemiesInCone.Count == 0)
            {
                EventManager.RequestBestVisibleTarget(SetTarget);
            }
        
            if (enemiesInCone.Count == 1)
            {
                SetTarget(SetSelectedEnemy(false));
            }

            else if (enemiesInCone.Count > 1)
            {
                SetTarget(SetSelectedEnemy(true));
            }
        }
    }

    /// <summary>
    /// Ignores hits on the player's own ship and on objects without EnemyHealth.
    /// </summary>
    void EventManager_OnEnemyHit(Transform enemy)
    {
        if (enemy != transform && enemy.GetComponent<EnemyHealth>() != null)
        {
            lastTarget = enemy;
            StartCoroutine(ForceShowEnemyThatGotHit());
        }
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so a paused or slowed game stretches the two-second hold.
    /// </summary>
    IEnumerator ForceShowEnemyThatGotHit()
    {
        SetTarget(lastTarget);
        ShowEnemyThatGotHit = true;
        yield return new WaitForSeconds(2);
        ShowEnemyThatGotHit = false;
    }

    protected override void InitializeShip(ShipObject obj)
    {
        if (obj == null)
            return;
        ShipDataObject data = obj.ShipData;
        // The explicit cast throws for data of another type, so the error below only reports
        // missing ship data.
        PlayerShipData = (PlayerShipData)data;
        base.InitializeShip(obj);
        if (PlayerShipData == null)
        {
            Debug.LogError("Player " + ShipID + " ship does not have PlayerShipData:");
        }

        // Marks each gun slot's type as a valid firing side before the directions are broadcast.
        for (int i = 0; i < data.GunSlots.Count; i++)
        {
            availableDirections[(int)data.GunSlots[i].SlotType] = true;
        }

        EventManager.FireDirectionsSet(availableDirections);

        if (flag == null)
        {
            // The Cloth is searched only once, so later ship initialisations reuse the same flag
            // object.
            flag = GetComponentInChildren<Cloth>().gameObject;
        }
        ResetFlag();
        if (firingConeFx != null)
        {
            firingConeFx.OnObjectEnteredTriggerEvent.AddListener(OnEnemyEnteredCone);
            firingConeFx.OnObjectExitedTriggerEvent.AddListener(OnEnemyExitedCone);
        }

        // Releasing sails should play a wind sound
        if (ShipInfo != null)
        {
            foreach (Animator a in ShipInfo.SailAnim)
            {
                a.SetBool("CanPlayWind", true);
            }

            EventManager.SetZoom(ShipInfo.zoomDistance);
            // A skin is applied only when a non-empty skin id other than "Default" is saved and
            // the database has it.
            if (ShipInfo.MeshRenderer != null && !string.IsNullOrEmpty(ShipSaveStats.SkinId) && ShipSaveStats.SkinId != "Default")
            {
                Database.Skin skin = Singleton<Database>.Instance.GetSkin(ShipSaveStats.SkinId);

                if (skin != null)
                    ShipInfo.MeshRenderer.sharedMaterial = skin.Material;
            }
        }
    }

    /// <summary>
    /// While the mortar is active and able to attack, the shot is timed against cooldown slot 4
    /// instead of the current side. The fire command itself still uses curFireDirection.
    /// </summary>
    protected virtual void EventManager_OnFireInput()
    {
        int dir = (int)curFireDirection;
        if (mortarFireable.IsActive)
        {
            if (!mortarFireable.CanAttack())
            {
                return;
            }

            dir = 4;
        }
        
        // A zero timestamp means the side has never fired. Example: fired at 10s with fireRate 3,
        // the next shot is allowed after 13s of unscaled time (11.5s with fast reload).
        if (cooldowns[dir] == 0 || cooldowns[dir] + (fastReload ? fireRate / 2f : fireRate) < Time.unscaledTime)
        {
            cooldowns[dir] = Time.unscaledTime;
            FireCommand(curFireDirection);
            EventManager.CooldownChanged(1, fireRate);
            // Plays the crew yell through DoFireYell.
            DoFireYell();
        }
    }

    /// <summary>
    /// After a yell the counter restarts at 3. Each later shot yells with a one-in-three chance
    /// (Range(0, 3) returns 0, 1 or 2); otherwise it counts down, so a yell comes at least every
    /// fourth shot.
    /// </summary>
    protected void DoFireYell()
    {
        if (fireCounter <= 0 || UnityEngine.Random.Range(0, 3) == 0)
        {
            fireCounter = 3;
            Singleton<AudioManager>.Instance.PlayOneShot(FireYell[UnityEngine.Random.Range(0, FireYell.Length)],
                1.5f, SoundType.FX, UnityEngine.Random.Range(0.95f, 1.05f));
        }
        else
        {
            fireCounter--;
        }
    }
    
    protected override void FireCommand(SlotType type)
    {
        if (type == SlotType.Mortar)
        {
            mortarFireable.FireCommand();
            DoFireYell();
        }
        else
        {
            base.FireCommand(type);
        }
    }

    /// <summary>
    /// The new projectile type goes to every fireable, and the cooldown display is refreshed for
    /// the slot that now matters.
    /// </summary>
    void EventManager_OnProjectileTypeChanged(ProjectileType item)
    {
        for (int i = 0; i < fireables.Length; i++)
        {
            fireables[i].ProjectileType = item;
        }

        // Assigns isMortar and tests it in one step. Slot 4 is used for mortar balls, the current
        // side otherwise.
        if (isMortar = item == ProjectileType.MortarBall)
        {
            CheckCooldown(4);
        }
        else
        {
            CheckCooldown((int)curFireDirection);
        }

        
    }

    /// <summary>
    /// deviceYaw is the camera yaw relative to the ship heading. For example, camera 5 with heading
    /// 30 gives -25, wrapped to 335, which selects Front.
    /// </summary>
    protected void EventManager_OnCameraYawChanged(float yaw)
    {
        float deviceYaw = yaw - transform.localEulerAngles.y;
        if (deviceYaw < 0)
        {
            deviceYaw += 360;
        }

        // Re-evaluates only after more than 5 degrees of change since the last evaluation. Angles
        // in the gaps (exactly 45, 130 to 135, 220 to 225, 310 to 315) keep the current side.
        if (lastYaw == -1 || Mathf.Abs(lastYaw - deviceYaw) > 5)
        {
            SlotType slot = curFireDirection;

            if ((deviceYaw > 315f && deviceYaw <= 360f) || (deviceYaw >= 0f && deviceYaw < 45f))
            {
                slot = SlotType.Front;
            }
            else if (deviceYaw > 45f && deviceYaw < 130f)
            {
                slot = SlotType.Right;
            }
            else if (deviceYaw > 135f && deviceYaw < 220f)
            {
                slot = SlotType.Back;
            }
            else if (deviceYaw > 225f && deviceYaw < 310f)
            {
                slot = SlotType.Left;
            }

            // A side without guns is never selected. A switch redraws the cone, reports that
            // side's cooldown and empties the cone list, which the trigger then refills.
            if (slot != curFireDirection && availableDirections[(int)slot])
            {
                curFireDirection = slot;
                if (firingConeFx != null)
                {
                    firingConeFx.SetCone(slot);
                }
                ResetConeColor();
                CheckCooldown((int)curFireDirection);
                enemiesInCone.Clear();
            }

            lastYaw = deviceYaw;
        }

        if (firingConeFx != null)
        {
            firingConeFx.SetFadeValue(deviceYaw);
        }
    }

    /// <summary>
    /// Broadcasts the fraction and the seconds left on a slot's cooldown. For example, a shot at
    /// 10s with fireRate 3, checked at 11s, leaves 2s, which is 0.667. With fast reload the
    /// deadline is 11.5s, so 0.5s and 0.167 are sent. While mortar ammo is selected, non-mortar
    /// slots send nothing.
    /// </summary>
    public void CheckCooldown(int fireDir)
    {
        if (isMortar && fireDir != 4)
        {
            return;
        }
        if (cooldowns[fireDir] > 0)
        {
            if (cooldowns[fireDir] + (fastReload ? fireRate / 2f : fireRate) > Time.unscaledTime)
            {
                float remaining = (cooldowns[fireDir] + (fastReload ? fireRate / 2f : fireRate) - Time.unscaledTime);
                EventManager.CooldownChanged(remaining / fireRate, remaining);
            }
        
            else
            {
                EventManager.CooldownChanged(0, 0);
            }
        }
        else
        {
            EventManager.CooldownChanged(0, 0);
        }
    }

    public void OnEnemyEnteredCone(Transform enemy)
    {
        if (enemy != null && !enemiesInCone.Contains(enemy))
        {
            enemiesInCone.Add(enemy);
        }

        Transform targetTransform = enemy;
        // The squared distance is sent with the in-range event, which avoids a square root.
        float distanceSqr = (transform.position - targetTransform.position).sqrMagnitude;

        EventManager.ShipInFiringRange(enemy, distanceSqr);

        if (firingConeFx != null)
        {
            firingConeFx.SetPulse(true);
            firingConeFx.SetFillActive(true);
        }
    }

    /// <summary>
    /// With one cone enemy that enemy is chosen. With several, the two largest squared distances
    /// are compared as a percentage.
    /// </summary>
    public Transform SetSelectedEnemy(bool multipleEnemys)
    {
        selectedEnemy = null;

        if (!multipleEnemys)
        {
            if (enemiesInCone.Count == 1)
            {
                selectedEnemy = enemiesInCone[0];
            }

            else if (selectedEnemy != transform && selectedEnemy.GetComponent<EnemyHealth>() != null)
            {
                selectedEnemy = lastTarget;
            }
        }

        else
        {
            IndexDistanceDot.Clear();
            
            // second distance
            List<Vector2> _tempIndexDistance = new List<Vector2>();
            
            // searching the min distance 
            for (int i = 0; i < enemiesInCone.Count; i++)
            {
                float Distance = Vector3.SqrMagnitude(transform.position - enemiesInCone[i].position);
                Vector3 fwd = Vector3.zero;
                Vector3 v3 = (enemiesInCone[i].transform.position - transform.position).normalized;

                // Picks the axis that matches lastDir. Any other value leaves fwd at zero, so
                // every dot product is 0.
                switch (lastDir)
                {
                    case SlotType.Left:
                        fwd = -transform.right;
                        break;
                    case SlotType.Right:
                        fwd = transform.right;
                        break;
                    case SlotType.Front:
                        fwd = transform.forward;
                        break;
                    case SlotType.Back:
                        fwd = -transform.forward;
                        break;
                }
                var ft = Mathf.Abs(Vector3.Dot(fwd, v3));
                
                // adding the index off the enemy (from the cone list), the distance the enemy is from the player ship 
                IndexDistanceDot.Add(new Vector3(i, Distance, ft));
                _tempIndexDistance.Add(new Vector2(i, Distance));
            }

            // sorting the list and getting the index with the lowest distance
            IndexDistanceDot.Sort((x, y) => (x.z).CompareTo(y.z));
            // Sorted ascending and then reversed, so [0] is the farthest enemy and [1] the second
            // farthest.
            _tempIndexDistance.Sort((Vector2 x, Vector2 y) => x.y.CompareTo(y.y));

            _tempIndexDistance.Reverse();
            // For example, squared distances 1000 and 200 give t = 20, which is below 30, so the
            // enemy at [1] wins. With 1000 and 500, t = 50, so the enemy most across the firing
            // axis (lowest absolute dot) wins.
            float t = (100 / _tempIndexDistance[0].y) * _tempIndexDistance[1].y;
            
            if ((t != 0) && (t < 30))
            {
                selectedEnemy = enemiesInCone[Mathf.FloorToInt(_tempIndexDistance[1].x)];
            }
            
            else
            {
                selectedEnemy = enemiesInCone[Mathf.FloorToInt(IndexDistanceDot[0].x)];
            }
        }
        return selectedEnemy;
    }
    

    /// <summary>
    /// Also handles OnEnemyKilled. An enemy leaving at zero health is remembered as
    /// lastDestroyedTarget.
    /// </summary>
    public void OnEnemyExitedCone(Transform enemy)
    {
        Health health = enemy.GetComponent<Health>();
        if (health != null)
        {
            if (health.CurrentHealth == 0)
            {
                lastDestroyedTarget = enemy;
            }
        }
        // List.Remove drops only the first match, so the loop clears every duplicate entry.
        while (enemiesInCone.Contains(enemy))
        {
            enemiesInCone.Remove(enemy);
        }
        
        if (enemiesInCone.Count == 0)
        {
            EventManager.NoShipInFiringRange();
            ResetConeColor();
        }
    }

    void SetTarget(Transform target)
    {
        // Triggers only when the target appears or disappears, comparing the new state with
        // lastFade.
        if (curTarget == null && target != null || curTarget != null && target == null)
        {

            float d = target == null ? 0 : 1;
            float diff = lastFade;
            if (diff != d)
            {
                float time = (diff < d) ? 1.5f : 0.5f;
                tweeningFade = true;
            }
        }

        // Changing targets redraws the cone for the current side. The change is broadcast unless a
        // recent hit is being shown.
        if (curTarget != target)
        {
            curTarget = target;
            if (firingConeFx != null)
            {
                firingConeFx.SetCone(curFireDirection);
            }

            // With no last target, or one that sank and was destroyed, the change is announced.
            if (!ShowEnemyThatGotHit && (lastTarget == null || lastTarget.GetComponent<EnemyHealth>()))
            {
                lastTarget = target;
                EventManager.TargetChanged(target);
            }
        }
    }

    /// <summary>
    /// Stores the current fade value that SetTarget compares against.
    /// </summary>
    void TweenFloat(float value)
    {
        lastFade = value;
    }

    /// <summary>
    /// Pulse and fill stay on only while at least one enemy is in the cone.
    /// </summary>
    private void ResetConeColor()
    {
        if (firingConeFx != null)
        {
            firingConeFx.SetPulse(HasTarget);
            firingConeFx.SetFillActive(HasTarget);
        }
    }

    public void ResetSpeed()
    {
        currentSpeed = 0;
        pullForce = 0;
    }


    public void ResetFlag()
    {
        StartCoroutine("FlagReset");
    }

    /// <summary>
    /// Hides the flag and shows it again after three end-of-frame waits.
    /// </summary>
    private IEnumerator FlagReset ()
    {
        flag.SetActive(false);

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        flag.SetActive(true);
    }

    /// <summary>
    /// Values come from the account's upgrades. A crew value of 0 is forced to 1 and logged. Health
    /// restarts at the hull value times the health modifier, with the saved crew count.
    /// </summary>
    public void SetShipStats()
    {
        if (ShipSaveStats != null)
        {
            MaxCrew = CalcUpgrade(UpgradeSlotType.Crew);
            if (MaxCrew == 0)
            {
                MaxCrew = 1;
                Debug.LogError("Max crew should never be 0");
            }

            Speed = CalcUpgrade(UpgradeSlotType.Speed);
            float startHealth = CalcUpgrade(UpgradeSlotType.Hull);
            PlayerHealth playerHealth = GetComponent<PlayerHealth>();
            playerHealth.StartHealth = startHealth;
            playerHealth.StartCrew = (int) MaxCrew;
            playerHealth.ResetHealth(startHealth * PlayerData.GetHealthModifier(), ShipSaveStats.CurrentCrew);
        }
    }

    public void EventManager_OnPickup(PickupType type, float value)
    {
        if (type == PickupType.Speed)
        {
            // The boost scales with base speed; for example, value 0.5 with Speed 20 passes 10.
            IncreaseSpeed(Speed * value, 10);
        }
    }

    private Transform EventManager_OnRequestPlayer()
    {
        return transform;
    }

    protected override float GetMaxHealthImpactValue()
    {
        return 0.7f;
    }
    
    protected override ProjectileType GetProjectileForSlot(SlotType slot)
    {
        ProjectileType projectileType = ProjectileType.Cannonball;
        
        return projectileType;
    }
    
    /// <summary>
    /// Total upgrade damage is split across the guns; for example, 60 over 6 guns gives 10 each.
    /// The mortar gets the same per-gun damage and range, with 1 as its second value.
    /// </summary>
    protected override void GetGunValues(int gunCount, out float damage, out float fireRate, out float range)
    {
        damage = CalcUpgrade(UpgradeSlotType.Damage) / gunCount;
        fireRate = CalcUpgrade(UpgradeSlotType.Reload);
        this.fireRate = fireRate;
        range = 400;
        mortarFireable.SetGunValues(damage, 1, range);
    }

    /// <summary>
    /// Cycles round-robin through MainFire; with three clips the order is 0, 1, 2, 0.
    /// </summary>
    protected override AudioClip SetSoundForSlot(SlotType slot)
    {
        AudioClip clip = MainFire[sound];
        sound++;
        if (sound == MainFire.Length)
        {
            sound = 0;
        }
        
        return clip;
    }

    protected override void SetShipLayer(GameObject go)
    {
        go.SetLayerRecursively(LayerMask.NameToLayer("Player"), -1);
    }

    public override float CalcUpgrade(UpgradeSlotType slotType)
    {
        return Singleton<Account>.Instance.CalcUpgrade(slotType);
    }

    protected override Fireable AddFireableComponent()
    {
        PlayerFireable fireable = gameObject.AddComponent<PlayerFireable>();
        return fireable;
    }

    /// <summary>
    /// Reports speed as a ratio of the upgraded base Speed.
    /// </summary>
    protected override void OnSpeedChanged()
    {
        float ratio = currentSpeed / Speed;
        EventManager.PlayerSpeedChanged(ratio);
    }

    /// <summary>
    /// Publishes this GameObject as the Behavior Designer global variable "Player" so behaviour
    /// trees can read it.
    /// </summary>
    void SetupPlayerForAI()
    {
        GlobalVariables.Instance.SetVariable("Player", (SharedGameObject)gameObject);
    }

    protected virtual void SailSpeed(int sailType, bool active)
    {
        if (ShipInfo != null)
        {
            // sailType indexes ShipInfo.SailAnim; active lowers the sails and plays OpenSail,
            // inactive plays CloseSail.
            ShipInfo.SailAnim[sailType].SetBool("LowerSails", active);
        }

        if (SailAudioSource)
        {
            SailAudioSource.PlayOneShot(active ? OpenSail : CloseSail);
        }
    }
}
