/*
 * Aims a mortar and fires a shell along a computed ballistic arc. A touch raycast sets the target
 * and locks onto a ship tagged Enemy. When the target or ship moves, Update moves the fire zone
 * and turns the cannon through AimSpecial, then rebuilds the arc through DoPath, which takes the
 * angle from ElevationAngle and samples points into ArcArray through GetArc. OnFireSpecial tweens
 * a spawned PathShell along ArcArray and reports ammo use, which the OnAmmoUsed handler subtracts.
 * Ammo-type events switch the mode on or off.
 */
using UnityEngine;
using DG.Tweening;
using WelbeVel.SocialPlatforms;
using WelbeVel.Utility;

public class MortarPathFireable : Fireable
{
    bool IsActive;
    int curAmmo;

    public float Angle;
    public float Gravity;
    public float RadianAngle;
    public float TimeOfFlight;
    public AnimationCurve Curve;

    [Header("Amount of Waypoints")]
    public int ArcWaypointsAmountMinimal = 10;

    [Header("Mortar Values")]
    public float Velocity = 35;
    public float VelocityModifier = 1.5f;

    [Header("Target Position")]
    public Vector3 target;
    /// <summary>
    /// Fire zone's local position; GetArc mirrors the arc's x by its sign and spreads its z along
    /// the samples.
    /// </summary>
    public Vector3 targetLocal;

    [Header("Waypoints Position")]
    public Vector3[] ArcArray;

    [Header("Targeting Objects")]
    public GameObject MortarFireZone;
    public Renderer FireZoneRenderer;

    LineRenderer lr;
    public Gun SpecialCannonGun;

    Vector3 startPos;
    Vector3 lastPostion;
    Vector3 lastShipPosition;
    Transform targetedShip;
    float maxDistance;
    bool canReachLocation;
    bool useableAngle;
    /// <summary>
    /// True while a tapped enemy ship is followed; Update then re-aims at that ship's position
    /// every frame.
    /// </summary>
    bool hasShipTarget;
    Tween tween;

    protected override void Start()
    {
        ProjectileType = ProjectileType.MortarBall;
        curAmmo = EventManager.RequestAmmoAmount(ProjectileType.MortarBall);
        base.Start();
        lastShipPosition = transform.position;
        Gravity = Mathf.Abs(Physics.gravity.y);
        lr = Guns[0].GetComponent<LineRenderer>();
        if (SlotType == SlotType.Mortar)
        {
            MortarFireZone.SetActive(false);
            // In the mortar slot the zone starts hidden 30 units ahead, and that point becomes the
            // first target.
            MortarFireZone.transform.position = new Vector3(0, 0.5f, 30);
            target = MortarFireZone.transform.position;
        }
    }

    private void OnEnable()
    {
        EventManager.OnAmmoUsed += EventManager_OnAmmoUsed;
        EventManager.OnUseSpecialWeapon += OnUseSpecialWeapon;
        EventManager.OnTouchInputBattleMap += OnTouchInputBattleMap;
        EventManager.OnFireSpecial += OnFireSpecial;
        EventManager.OnAmmoTypeChanged += OnAmmoTypeChanged;
    }
    private void OnDisable()
    {
        EventManager.OnAmmoUsed -= EventManager_OnAmmoUsed;
        EventManager.OnUseSpecialWeapon -= OnUseSpecialWeapon;
        EventManager.OnTouchInputBattleMap -= OnTouchInputBattleMap;
        EventManager.OnFireSpecial -= OnFireSpecial;
        EventManager.OnAmmoTypeChanged -= OnAmmoTypeChanged;
    }

    public void Update()
    {
        if (lr == null || IsActive == false)
            return;

        if (lastPostion != target || (transform.position.x != lastShipPosition.x && transform.position.z != lastShipPosition.z))
        {
            AimSpecial();
            DoPath();
            lastPostion = target;
            lastShipPosition = transform.position;
        }
        // The followed ship's position becomes the new target, so the next frame's change check
        // rebuilds the arc toward it.
        if (hasShipTarget)
        {
            target = new Vector3(targetedShip.transform.position.x, 0.5f, targetedShip.transform.position.z);
            AimSpecial();
        }
    }

    public void DoPath()
    {
        startPos = SpecialCannonGun.FirePositions[0].transform.localPosition;
        RadianAngle = ElevationAngle(MortarFireZone.transform.localPosition);
        // Flat-ground range v²·sin(2θ)/g and flight time 2·v·sinθ/g; with Velocity 35, g 9.81 and
        // an angle of about 1.45 rad, the flight time is about 7.1 s.
        maxDistance = ((Velocity * Velocity) * (Mathf.Sin(2 * RadianAngle))) / Gravity;
        TimeOfFlight = Mathf.Abs((2 * Velocity * Mathf.Sin(RadianAngle))) / Gravity;
        // One extra sample per 10 units: a target 45 units away gives 10 + 5 = 15 waypoints and a
        // 17-slot array.
        int waypoints = ArcWaypointsAmountMinimal + Mathf.CeilToInt(Vector3.Distance(transform.position, target) / 10);
        ArcArray = new Vector3[waypoints + 2];

        if (useableAngle)
        {
            for (int i = 0; i < waypoints + 2; i++)
            {
                // Samples are evenly spaced in time, so the last two indices fall at and past
                // TimeOfFlight.
                float t = TimeOfFlight / waypoints * i;
                GetArc(t, i, waypoints);
            }
        }
        else
        {
            canReachLocation = false;
        }

        if (canReachLocation)
        {
            lr.positionCount = ArcArray.Length;
            lr.SetPositions(ArcArray);
        }
        else
        {
            lr.positionCount = 0;
        }

        if (useableAngle && canReachLocation)
        {
            lr.material.color = Color.green;
            FireZoneRenderer.material.color = Color.green;
        }
        else
        {
            lr.material.color = Color.red;
            FireZoneRenderer.material.color = Color.red;
        }
    }

    public float ElevationAngle(Vector3 newTarget)
    {
       float hyp = newTarget.magnitude;
        Debug.Log(hyp);
        // Discriminant of the launch-angle formula, v⁴ − g(g·x² + 2·y·v²), with only the target's
        // local x as horizontal distance; at or below zero the speed cannot reach the point.
        Angle = ((Velocity * Velocity * Velocity * Velocity) - Gravity * (Gravity * (newTarget.x * newTarget.x) + 2 * newTarget.y * (Velocity * Velocity)));
        float angle;
        float sq = Mathf.Sqrt(Angle);
        if (Angle <= 0)
        {
            angle = 0;
            useableAngle = false;
        }
        else
        {
            // Takes the plus root, the steeper solution: for x 30, y 0, v 35, g 9.81 the
            // discriminant is about 1,414,012, its root about 1189, and atan(2414 / 294.3) is
            // about 1.45 rad, roughly 83 degrees.
            angle = Mathf.Atan((Velocity * Velocity + sq) / (Gravity * newTarget.x));
            useableAngle = true;
        }
        Angle = sq;
        return angle;
    }

    void GetArc(float t, int index, int maxIndex)
    {
        canReachLocation = true;
        Vector3 place;
        // Horizontal distance after time t, and height from x·tanθ − g·x²/(2v²cos²θ) raised by the
        // fire position's world height.
        float x = Velocity * Mathf.Cos(RadianAngle) * t;
        float y = (x * Mathf.Tan(Mathf.Abs(RadianAngle))) - (Gravity * x * x) / (2 * Velocity * Velocity * Mathf.Cos(RadianAngle) * Mathf.Cos(RadianAngle)) + SpecialCannonGun.FirePositions[0].transform.position.y;

        float s = Velocity * Mathf.Cos(RadianAngle);
        float v = Velocity * Mathf.Sin(RadianAngle) + Gravity * t;
        float newVelocity = Mathf.Sqrt(s * s + v * v);
        float theta = Mathf.Atan(v / s) * 180 / 3.1415927f;

        if (targetLocal.x < 0)
            x = -x;

        if (index == 0)
        {
            place = transform.TransformPoint(new Vector3(x, y));
        }
        else
        {
            // Local z rises linearly from 0 to targetLocal.z at maxIndex; the first sample gets no
            // z.
            float z = (targetLocal.z / maxIndex) * index;
            place = transform.TransformPoint(new Vector3(x, y, z));
        }
        // A later sample with a world x, y or z of exactly zero is not stored and marks the path
        // unreachable; as each call first resets the flag to true, DoPath sees only the last
        // sample's result.
        if (index == 0 || (place.x != 0 && place.y != 0 && place.z != 0))
        {
            ArcArray[index] = place;
        }
        else
        {
            canReachLocation = false;
        }
    }

    void OnFireSpecial()
    {
        PathShell shell;
        if (ArcArray.Length > 0 && canReachLocation && useableAngle && curAmmo > 0)
        {
            if (tween != null)
            {
                tween.Kill(false);
            }
            // Damage is scaled by 100: damage 2 plus increase 0.5 gives 250.
            float d = (damage + damageIncrease) * 100f;
            shell = SpawnProjectile().GetComponent<PathShell>();
            shell.transform.position = ArcArray[0];
            shell.EndPostion = ArcArray[ArcArray.Length - 1];
            shell.SetProjectile(SpecialCannonGun.FirePositions[0], target, Vector3.zero, d, ProjectileType.MortarBall, OnHitEnemy);
            // Duration is Velocity / VelocityModifier / point count, so 35 / 1.5 / 17 is about
            // 1.37 s; the shell looks slightly ahead along the Catmull-Rom path, eased by Curve.
            tween = shell.transform.DOPath(ArcArray, Velocity / VelocityModifier / ArcArray.Length, PathType.CatmullRom, PathMode.Full3D, ArcWaypointsAmountMinimal + 2).SetLookAt(0.1f).SetEase(Curve);
            // Reported like MortarFireable; the OnAmmoUsed handler lowers curAmmo.
            EventManager.AmmoUsed(ProjectileType.MortarBall, 1);
            PlayerStatsManager.Instance.IncrementStat(PlayerStatsUpdater.Mortar_Used);
        }
    }

    void AimSpecial()
    {
        MortarFireZone.transform.position = new Vector3(target.x, 0.5f, target.z);

        Vector3 targetPostition = new Vector3(target.x,
                                       SpecialCannonGun.transform.position.y,
                                       target.z);
        SpecialCannonGun.transform.LookAt(targetPostition);
        targetLocal = MortarFireZone.transform.localPosition;
    }

    protected override GameObject SpawnProjectile()
    {
        GameObject go = EventManager.RequestSpawnProjectile(shell);
        SetLayer(go);
        return go;
    }

    protected override void SetLayer(GameObject go)
    {
        go.SetLayerRecursively(LayerMask.NameToLayer("PlayerFire"));
    }

    void OnTouchInputBattleMap(Vector3 pos)
    {
        if (IsActive)
        {
            Ray ray = Camera.main.ScreenPointToRay(pos);
            if (Physics.Raycast(ray, out RaycastHit hit))
            {
                target = hit.point;
                if (hit.transform.tag == "Enemy")
                {
                    targetedShip = hit.transform;
                    hasShipTarget = true;
                }
                else
                {
                    if (hasShipTarget)
                    {
                        targetedShip = null;
                        hasShipTarget = false;
                    }
                }
            }
        }
    }

    void EventManager_OnAmmoUsed(ProjectileType type, int amount)
    {
        if (ProjectileType == type)
        {
            curAmmo = Mathf.Max(curAmmo - amount, 0);
        }
    }

    void OnAmmoTypeChanged(ProjectileType item)
    {
        // Only MortarBall activates this weapon, showing the fire zone and arc line; any other
        // type hides both.
        IsActive = item == ProjectileType.MortarBall;
        MortarFireZone.SetActive(IsActive);
        lr.enabled = IsActive;
    }

    void OnUseSpecialWeapon(ProjectileType item)
    {
        IsActive = true;
    }
}
