/*
 * Player's regular cannon: tracks the chosen non-mortar ammo type and its count through events,
 * limits each salvo to the guns the remaining ammo can feed, and reports ammo use after each
 * attack. Type changes that arrive while firing are buffered and raised again from AttackDone.
 * Firing-range events set the current target, and a FasterReload power-up halves the reload
 * interval.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.SocialPlatforms;
using WelbeVel.Utility;

public class PlayerFireable : Fireable
{
    int curAmmo;
    int lastSalvoCost;
    bool fastReload;
    Vector2 screenPos = Vector2.zero;

    void OnEnable()
    {
        EventManager.OnPickup += EventManager_OnPickup;
        EventManager.OnAmmoTypeChanged += EventManager_OnAmmoTypeChanged;
        EventManager.OnAmmoUsed += EventManager_OnAmmoUsed;
        EventManager.OnShipInFiringRange += EventManager_OnShipInFiringRange;
        EventManager.OnNoShipInFiringRange += EventManager_OnNoShipInFiringRange;
    }
    void OnDisable()
    {
        EventManager.OnPickup -= EventManager_OnPickup;
        EventManager.OnAmmoTypeChanged -= EventManager_OnAmmoTypeChanged;
        EventManager.OnAmmoUsed -= EventManager_OnAmmoUsed;
        EventManager.OnShipInFiringRange -= EventManager_OnShipInFiringRange;
        EventManager.OnNoShipInFiringRange -= EventManager_OnNoShipInFiringRange;
    }
    protected override void Start()
    {
        base.Start();
        if (Singleton<PowerUpsManager>.Instance.HasActivePowerUp(PowerUpType.FasterReload))
        {
            fastReload = true;
        }
        EventManager.RequestTargettingPosition(SetTargettingPosition);
        curAmmo = EventManager.RequestAmmoAmount(ProjectileType);
    }

    void EventManager_OnAmmoTypeChanged(ProjectileType type)
    {
        // MortarBall is left to the mortar weapon, so selecting it keeps this cannon's current
        // type.
        if (type == ProjectileType.MortarBall)
            return;

        if (!fireing)
        {
            ProjectileType = type;
            buffer = type;
            projectile = Singleton<Database>.Instance.GetProjectile(ProjectileType);
            shell = projectile.Shell;
            curAmmo = EventManager.RequestAmmoAmount(ProjectileType);
        }
        else
        {
            // Mid-salvo, the new type waits in buffer; AttackDone raises the event again so this
            // handler applies it after the salvo.
            changedBullet = true;
            buffer = type;
        }
    }

    void EventManager_OnAmmoUsed(ProjectileType type, int amount)
    {
        // Chain and Fireball always lose one unit, whatever amount is reported; other types lose
        // the reported amount, floored at zero.
        if (ProjectileType == type && (type == ProjectileType.Chain || type == ProjectileType.Fireball))
        {
            curAmmo = Mathf.Max(curAmmo - 1, 0);
        }
        else if (ProjectileType == type)
        {
            curAmmo = Mathf.Max(curAmmo - amount, 0);
        }
    }

    void EventManager_OnPickup(PickupType pickup, float value)
    {
        switch (pickup)
        {
            case PickupType.DamageIncrease:
                IncreaseDamage(damage * value, 10);
                break;
        }
    }

    void SetTargettingPosition(Vector2 pos)
    {
        screenPos = pos;
    }

    void EventManager_OnShipInFiringRange(Transform target, float size)
    {
        curTarget = target;
    }
    void EventManager_OnNoShipInFiringRange()
    {
        curTarget = null;
    }

    protected override List<Gun> GetGunsToFire()
    {
        // A count of -1 means no ammo limit, so every gun fires; otherwise only the first curAmmo
        // guns fire, for example two rounds with four guns fires Guns[0] and Guns[1], and zero
        // rounds fires none.
        if (curAmmo == -1 || curAmmo >= Guns.Count)
        {
            lastSalvoCost = 1;
            return base.GetGunsToFire();
        }

        List<Gun> guns = new List<Gun>();
        for (int i = 0; i < curAmmo; i++)
        {
            guns.Add(Guns[i]);
        }
        lastSalvoCost = 1;
        return guns;
    }
    protected override void AttackDone()
    {
        base.AttackDone();
        if (changedBullet)
        {
            changedBullet = false;
            EventManager.AmmoTypeChanged(buffer);
        }
    }

    public override bool CanAttack()
    {
        // With fireRate 2, fast reload allows a shot after 1 s instead of 2 s.
        float reloadTime = fastReload ? fireRate / 2 : fireRate;
        return lastAttackTime + reloadTime < Time.time;
    }

    protected override void OnAttackComplete()
    {
        // Unlimited ammo reports no use and counts a normal cannon shot in the player stats
        // instead.
        if (curAmmo != -1)
            EventManager.AmmoUsed(ProjectileType, lastSalvoCost);
        else
            PlayerStatsManager.Instance.IncrementStat(PlayerStatsUpdater.Cannon_Normal);

    }

    protected override void OnGunFired()
    {
        // Clamps fireRate/12 into 0.1 to 0.25: fireRate 2 gives about 0.167, fireRate 6 gives
        // 0.25.
        EventManager.GunsFired(Mathf.Clamp(fireRate / 12, 0.1f, 0.25f));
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
}
