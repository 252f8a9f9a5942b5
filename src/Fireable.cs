/*
 * Base gun battery for one slot of a ship. Start loads the projectile data for ProjectileType and
 * counts barrels. FireCommand leads through OnFireCommand to Attack, which checks the fire-rate
 * cooldown and starts FireGuns; that coroutine fires each gun in turn with a random pause,
 * spawning a projectile at every fire position aimed along the slot direction or at curTarget.
 * Damage, fire rate and range come only from SetGunValues, and subclasses override the hooks for
 * spawning, layers, sound and gun choice.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using WelbeVel;

public class Fireable : MonoBehaviour
{
    public SlotType SlotType;
    public ProjectileType ProjectileType;
    [HideInInspector]
    public bool fireing;
    [HideInInspector]
    public bool changedBullet;
    [HideInInspector]
    public ProjectileType buffer;
    protected ProjectileData projectile;
    public CharacterShip Controller;
    private Transform controller;
    protected GameObject shell;
    public List<Gun> Guns = new List<Gun>();
    protected float fireRate;    
    /// <summary>
    /// Negative infinity makes the first CanAttack succeed.
    /// </summary>
    protected float lastAttackTime = float.NegativeInfinity;
    protected float damage;
    protected float range;
    protected float damageIncrease;
    public AudioClip FireClip;
    protected int barrelAmount;
    public LayerMask FireLayer;
    protected Transform curTarget;
    /// <summary>
    /// Offset that aims two units above a target's position.
    /// </summary>
    protected Vector3 _up;
    protected Transform _transform;

    protected virtual void Awake()
    {
        _transform = transform;
    }

    protected virtual void Start()
    {
        _up = new Vector3(0, 2, 0);
        OnMyGunUpdated();
    }

    public virtual void OnMyGunUpdated()
    {
        // With no type or no data, shell stays unset; FireGuns then spawns nothing but still calls
        // Fire on each gun.
        if (ProjectileType == ProjectileType.None)
            return;

        projectile = Singleton<Database>.Instance.GetProjectile(ProjectileType);

        if (projectile == null)
            return;

        shell = projectile.Shell;
        // Counts every fire position across all guns; three guns with two positions each give 6.
        barrelAmount = 0;
        for (int i = 0; i < Guns.Count; i++)
        {
            for (int j = 0; j < Guns[i].FirePositions.Length; j++)
            {
                ++barrelAmount;
            }
        }
    }

    public void SetGunValues(float d, float f, float r)
    {
        damage = d;
        fireRate = f;
        range = r;
    }

    protected void IncreaseDamage(float amount, float time)
    {
        damageIncrease = amount;
        // The boost lasts time seconds, then ResetDamage sets it back to zero.
        Invoke("ResetDamage", time);
    }

    void ResetDamage()
    {
        damageIncrease = 0;
    }

    public virtual void FireCommand()
    {
        OnFireCommand(true);
    }

    protected virtual void OnFireCommand(bool noSpread = false)
    {
        // Mortar rounds do not fire the guns here; EventManager.FireSpecial is raised instead.
        if (ProjectileType != ProjectileType.MortarBall)
        {
            Attack(noSpread);
        }
        else
        {
            EventManager.FireSpecial();
        }
    }
    

    protected virtual void Attack(bool noSpread = false)
    {
        if (!CanAttack())
        {
            return;
        }

        // The cooldown is stamped as the volley starts, and OnAttackComplete runs while it is
        // still in flight; AttackDone is called only when FireGuns finishes.
        StartCoroutine("FireGuns");

        lastAttackTime = Time.time;

        OnAttackComplete();
    }

    private IEnumerator FireGuns()
    {
        bool gunFired = false;
        fireing = true;
        // Damage is fixed per volley; Fireball doubles it and MortarBall multiplies it by 10, so
        // 10 plus a boost of 5 as a fireball gives 30.
        float dam = damage + damageIncrease;
        if (ProjectileType == ProjectileType.Fireball)
            dam *= 2;
        else if (ProjectileType == ProjectileType.MortarBall)
            dam *= 10;
        Vector3 dir = GetDirection();
        // Aim point 100 units along the slot direction.
        Vector3 multipliedDir = new Vector3(dir.x *100, dir.y * 100, dir.z *100);
        List<Gun> gunsToFire = GetGunsToFire();        
      
        if (!controller)
            controller = Controller.transform;

        Vector3 forward = controller.forward;        
        float sign = SlotType == SlotType.Left ? -1 : 1;
        Vector3 inertia = forward * Controller.CurrentSpeed;

        // Pauses shrink as the gun count grows: 4 guns give 0.5 clamped to 0.3 and 1.0 clamped to
        // 0.5; 20 guns give 0.1 and 0.2.
        float minWait = Mathf.Clamp(2.0f / gunsToFire.Count, 0.01f, 0.3f);
        float maxWait = Mathf.Clamp(4.0f / gunsToFire.Count, 0.05f, 0.5f);
        // Starting at -5 lets the first gun that fires play the sound.
        float lastFireTime = -5;
        float randomWait = Random.Range(0.1f, 0.25f);


        while (gunsToFire.Count > 0)
        {
            Gun curGun = gunsToFire[0];
            
            // Direction and inertia are read again for each gun because the ship moves during the
            // volley.
            dir = GetDirection();
            multipliedDir = new Vector3(dir.x *100, dir.y * 100, dir.z *100);
            forward = controller.forward;
            inertia = forward * Controller.CurrentSpeed;

            if (projectile != null && projectile.Shell != null)
            {
                for (int i = 0; i < curGun.FirePositions.Length; i++)
                {
                    Projectile proj = SpawnProjectile().GetComponent<Projectile>();
                    proj.transform.position = curGun.FirePositions[i].position;                       
                    
                    Vector3 up = Vector3.up;

                    // Without a target, the shot aims 100 units out and one unit up and carries
                    // the ship's inertia; with one, it aims at the clamped direction toward the
                    // target and carries none.
                    if (curTarget == null)
                    {

                        proj.SetProjectile(curGun.FirePositions[i], (curGun.transform.position + (multipliedDir) + up), inertia, dam, ProjectileType, OnHitEnemy, new Vector3());
                    }
                    else
                    {
                        proj.SetProjectile(curGun.FirePositions[i], (curGun.FirePositions[i].position +
                                                                     ClampDirection(curGun.FirePositions[i].forward, (curTarget.position + _up - curGun.FirePositions[i].position).normalized)),
                                                                     Vector3.zero, dam, ProjectileType, OnHitEnemy);
                    }
                    gunFired = true;
                }
            }

            curGun.Fire();

            if (gunFired)
            {
                // Sound and OnGunFired are throttled to once per random 0.1 to 0.25 second window.
                if (lastFireTime + randomWait <= Time.time)
                {
                    OnGunFired();
                    PlaySound(1f, 1f);
                    lastFireTime = Time.time;
                    randomWait = Random.Range(0.1f, 0.25f);
                }
            }            
            gunsToFire.Remove(curGun);            
            // Random pause between minWait and maxWait before the next gun.
            yield return new WaitForSeconds(Random.Range(minWait, maxWait));
        }

        fireing = false;
        AttackDone();
    }

    protected Vector3 ClampDirection(Vector3 forward, Vector3 v3)
    {
        // x stays within 0.1 of the barrel's forward x, z may not fall below forward z minus 0.1,
        // and y is unchanged; forward (1,0,0) with (0.6,0,0.8) gives (0.9,0,0.8).
        v3.x = Mathf.Clamp(v3.x, forward.x - 0.1f, forward.x + 0.1f);
        v3.z = Mathf.Max(v3.z, forward.z - 0.1f);
        return v3;
    }

    protected virtual List<Gun> GetGunsToFire()
    {
        // A copy, so FireGuns can remove guns as they fire without changing Guns.
        return new List<Gun>(Guns);        
    }

    protected virtual void AttackDone()
    {

    }

    protected virtual void OnAttackComplete()
    {

    }

    /// <summary>
    /// Slot types not listed give a zero vector.
    /// </summary>
    protected virtual Vector3 GetDirection()
    {
        Vector3 direction = Vector3.zero;
        switch (SlotType)
        {
            case SlotType.Left:
                direction = -_transform.right;
                break;
            case SlotType.Right:
                direction = _transform.right;
                break;
            case SlotType.Front:
                direction = _transform.forward;
                break;
            case SlotType.Back:
                direction = -_transform.forward;
                break;
            default:
                break;
        }
        return direction;
    }

    protected void OnHitEnemy(Vector3 pos)
    {
        
    }

    public virtual bool CanAttack()
    {
        // Strict comparison: with fireRate 2 and a last attack at 10, firing is allowed only after
        // 12.
        return lastAttackTime +  fireRate < Time.time;
    }

    protected virtual void PlaySound(float volume, float pitch)
    {
       
    }

    protected virtual void OnGunFired()
    {

    }

    protected virtual GameObject SpawnProjectile()
    {
        // Spawned 10 units above the battery; FireGuns then moves it to the fire position.
        GameObject projectile = Object.Instantiate(shell, transform.position + (Vector3.up * 10), Quaternion.identity);
        SetLayer(projectile);
        return projectile;
    }

    protected virtual void SetLayer(GameObject go)
    {
       
    }
}
