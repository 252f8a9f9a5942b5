/*
 * Runs the player's mortar entirely from EventManager events. Switching the ammo type to
 * MortarBall activates it and shows the MortarFireZone marker. A touch then raycasts through the
 * main camera to set the target point. While active, Update moves the marker and DoPath colours it
 * green or red depending on whether its local distance lies between DeadZone and Distance.
 * OnFireSpecial fires only when the target is in reach. It plays the gun effects and, 0.6 s later,
 * drops ten shells around the marker at triple damage and reports one ammo used. The curAmmo count
 * follows the AmmoUsed events.
 */
using UnityEngine;
using DG.Tweening;
using WelbeVel.Audio;
using WelbeVel;
using WelbeVel.SocialPlatforms;


public class MortarFireable : Fireable {

    public bool CanSnapOnEnemy = true;
    public bool MovesWithShip = true;

    [Header("Targeting Objects")]
    public float Distance = 500f;
    public float DeadZone = 50f;
    public Transform MortarFireZone;
    public Renderer FireZoneRenderer;
    public GameObject MuzzleFlash;

	[Header("Target Position")]
    public Vector3 target;

    private bool isActive = false;
    private int curAmmo;
    /// <summary>
    /// Update compares these against the current target and position to detect movement.
    /// </summary>
    private Vector3 lastPostion, lastShipPosition;
    private Transform targetedShip;
    private bool canReachLocation, hasShipTarget;
    private bool isGround;
    public LayerMask layerMask;
    private int groundLayer;

    public bool IsActive { get { return isActive; } }

    protected override void Start() {
        groundLayer = LayerMask.NameToLayer("Ground");
        ProjectileType = ProjectileType.MortarBall;
        // Forces the mortar ammo type whatever the inspector says, then reads the stock of that
        // ammo.
        this.curAmmo = EventManager.RequestAmmoAmount(ProjectileType.MortarBall);
        base.Start();
        lastShipPosition = transform.position;

        MortarFireZone.gameObject.SetActive(false);

        // The marker starts 30 units ahead locally. That is less than the default DeadZone of 50,
        // so it would show as out of reach.
        MortarFireZone.localPosition = new Vector3(0f, 0.5f, 30f);

        target = MortarFireZone.position;
    }

    private void OnEnable() {
        EventManager.OnAmmoUsed += EventManager_OnAmmoUsed;
        EventManager.OnUseSpecialWeapon += OnUseSpecialWeapon;
        EventManager.OnTouchInputBattleMap += OnTouchInputBattleMap;
        EventManager.OnFireSpecial += OnFireSpecial;
        EventManager.OnAmmoTypeChanged += OnAmmoTypeChanged;
    }

    private void OnDisable() {
        EventManager.OnAmmoUsed -= EventManager_OnAmmoUsed;
        EventManager.OnUseSpecialWeapon -= OnUseSpecialWeapon;
        EventManager.OnTouchInputBattleMap -= OnTouchInputBattleMap;
        EventManager.OnFireSpecial -= OnFireSpecial;
        EventManager.OnAmmoTypeChanged -= OnAmmoTypeChanged;
    }

    public void Update() {
        
        if (!isActive) {
            return;
        }
        
        // Rechecks when the target changed or when the ship moved on both x and z. Movement along
        // only one of those axes does not trigger a recheck.
        if (lastPostion != target || (transform.position.x != lastShipPosition.x && transform.position.z != lastShipPosition.z)  ){
            // With MovesWithShip false, the marker is re-placed at the world target on every
            // change. With it true, the marker is placed only on touch.
            if (!MovesWithShip) {
                AimSpecial();
            }

            DoPath();
            lastPostion = target;
            lastShipPosition = transform.position;
        }
    }
    
    public void DoPath() {
        // Distance is measured in the marker's parent space. For example, a local position of (0,
        // 0.5, 300) gives about 300, which lies within 50..500 and shows green.
        float dis = MortarFireZone.localPosition.magnitude;
        canReachLocation = (dis >= DeadZone && dis <= Distance);

        FireZoneRenderer.material.color = canReachLocation ? Color.green : Color.red;
    }

    public override bool CanAttack() { return base.CanAttack() && canReachLocation; }

    private void OnFireSpecial() {
        // Reachability is the only gate checked in this handler.
        if (!canReachLocation) {
            return;
        }
        // For example, damage 20 plus damageIncrease 5 gives 75 per shell.
        float projDamage = (damage + damageIncrease) * 3f;

        var count = Guns.Count;
        for (int i = 0; i < count; i++) {
            Guns[i].Fire();
        }

        PlaySound(4f, Random.Range(0.9f, 1.1f));

        DOVirtual.DelayedCall(0.6f, () => {
            if (MuzzleFlash != null) {
                MuzzleFlash.SetActive(true);
                DOVirtual.DelayedCall(4.5f, () => {
                    MuzzleFlash.SetActive(false);
                });
            }

            int spread = 15;
            // Diff is the unit direction from this weapon to the marker. Only its x and z parts
            // are used, to push the landing points 10 units past the marker's centre.
            Vector3 diff = (MortarFireZone.position - _transform.position).normalized;
            for (int i = 0; i < 10; i++) {
                Projectile p = SpawnProjectile().GetComponent<Projectile>();
                Vector2 random = Random.insideUnitCircle;
                // Each shell lands at y -10, within a 15-unit circle around that shifted centre.
                Vector3 pos = new Vector3(MortarFireZone.position.x + diff.x * 10f + random.x * spread, -10f, MortarFireZone.position.z + diff.z * 10f + random.y * spread);
                // Each shell starts 150 units back toward the weapon and 100 + 20·i units above
                // its landing point. For i from 0 to 9 this gives heights of 100 to 280, which
                // staggers the impacts.
                Vector3 shootDir = new Vector3(pos.x - diff.x * 150f, pos.y + 100f + 20 * i, pos.z - diff.z * 150f);

                p.transform.position = shootDir;
                p.SetProjectile(this.transform, pos, Vector3.zero, projDamage, ProjectileType.MortarBall, OnHitEnemy, shootDir);
            }

            // One ammo is reported per salvo of ten shells, inside the delayed call. The
            // OnAmmoUsed handler in this class then lowers curAmmo.
            EventManager.AmmoUsed(ProjectileType.MortarBall, 1);
            PlayerStatsManager.Instance.IncrementStat(PlayerStatsUpdater.Mortar_Used, 1);

        });

    }

    private void AimSpecial() {
        // A hit on anything other than ground puts the marker at y 0.5. A ground hit keeps the
        // height of the hit point.
        if(!isGround)
            MortarFireZone.position = new Vector3(target.x, 0.5f, target.z);
        else
            MortarFireZone.position = new Vector3(target.x, target.y, target.z);
    }

    protected override GameObject SpawnProjectile() {
        GameObject go = EventManager.RequestSpawnProjectile(shell);

        SetLayer(go);

        return go;
    }

    protected override void SetLayer(GameObject go) {
        // Mortar shells go on the PlayerFire layer.
        WelbeVel.Utility.UtilityFunctions.SetLayerRecursively(go, LayerMask.NameToLayer("PlayerFire"));
    }

    private void OnTouchInputBattleMap(Vector3 pos) {
        if (isActive) {
            Ray ray = Camera.main.ScreenPointToRay(pos);
            RaycastHit hit;
            // The layerMask limits which colliders a touch can target.
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask)) {
                target = hit.point;
                isGround = (groundLayer == hit.transform.gameObject.layer);
                // Touching an Enemy-tagged object snaps to it. A later touch on anything else
                // clears the snap, but only while CanSnapOnEnemy is on.
                if (CanSnapOnEnemy) {
                    if (hit.transform.tag == "Enemy") {
                        targetedShip = hit.transform;
                        hasShipTarget = true;
                    } else if (hasShipTarget) {
                        targetedShip = null;
                        hasShipTarget = false;
                    }
                }

                if (MovesWithShip) {
                    AimSpecial();
                }
            }
        }
    }

    /// <summary>
    /// Plays the clip three times: once at the given volume, then twice at volume 4 after 0.15 s
    /// and 0.3 s.
    /// </summary>
    protected override void PlaySound(float volume, float pitch) {
        if (FireClip != null) {
            AudioManager.Instance.PlayOneShot(FireClip, volume, SoundType.FX, pitch);
            DOVirtual.DelayedCall(0.15f, () => {
                AudioManager.Instance.PlayOneShot(FireClip, 4f, SoundType.FX, Random.Range(0.9f, 1.1f)); 
            });
            DOVirtual.DelayedCall(0.3f, () => {
                AudioManager.Instance.PlayOneShot(FireClip, 4f, SoundType.FX, Random.Range(0.9f, 1.1f));
            });
        }
    }
    
    private void EventManager_OnAmmoUsed(ProjectileType type, int amount) {
        if (ProjectileType == type) {
            curAmmo = Mathf.Max(curAmmo - amount, 0);
        }
    }
    
    private void OnAmmoTypeChanged(ProjectileType item) {
        // Any other ammo type deactivates the mortar and hides the marker.
        isActive = (item == ProjectileType.MortarBall);
        MortarFireZone.gameObject.SetActive(isActive);
    }

    private void OnUseSpecialWeapon(ProjectileType item) {

        // This only sets the flag. The marker's visibility stays as OnAmmoTypeChanged last left
        // it.
        isActive = true;

    }
}
