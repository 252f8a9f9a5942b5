/*
 * Provides a lighter player-ship controller. It records which sides have guns and tracks enemies
 * in the firing cone. It also times shots per side against a fixed reload derived from gun count.
 * Camera yaw chooses the firing side as in Player, and fire input either fires that side or raises
 * a special-fire event for the mortar direction. Gun prefabs are fixed cannons chosen by deck
 * position, and damage per gun falls as guns are added.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using WelbeVel;
using WelbeVel.Audio;
using WelbeVel.Utility;
using Random = UnityEngine.Random;

public class PlayerController : PlayerShip
{
    public AudioClip[] FireYell;

    protected SlotType curFireDirection;
    protected int fireCounter = 0;
    protected float lastYaw = -1;
    protected bool[] availableDirections = new bool[5];
    /// <summary>
    /// Shot timestamps per side, indexed by curFireDirection; 0 means never fired.
    /// </summary>
    protected float[] cooldowns = new float[4];
    protected float lastFade;
    protected bool tweeningFade = false;
    protected Transform curTarget;
    protected float fireRate;
    protected bool fastReload = false;
    
    protected List<Transform> enemiesInCone = new List<Transform>();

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
    public override bool IsPlayerController
    {
        get { return true; }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        
        if (firingConeFx != null)
        {
            firingConeFx.OnObjectEnteredTriggerEvent.RemoveListener(OnEnemyEnteredCone);
            firingConeFx.OnObjectExitedTriggerEvent.RemoveListener(OnEnemyExitedCone);
        }
    }

    protected override void InitializeShip(ShipObject obj)
    {
        if (obj == null)
            return;
        base.InitializeShip(obj);
        // Every gun slot type on the ship becomes an allowed firing side.
        ShipDataObject data = obj.ShipData;
        for (int i = 0; i < data.GunSlots.Count; i++)
        {
            availableDirections[(int)data.GunSlots[i].SlotType] = true;
        }   
        if (firingConeFx != null)
        {
            firingConeFx.OnObjectEnteredTriggerEvent.AddListener(OnEnemyEnteredCone);
            firingConeFx.OnObjectExitedTriggerEvent.AddListener(OnEnemyExitedCone);
        }
    }

    /// <summary>
    /// Stamps shots with scaled Time.time. The mortar direction raises FireSpecial instead of
    /// firing guns. Yells follow the same one-in-three or every-fourth-shot pattern as Player,
    /// played on the Voice channel.
    /// </summary>
    protected virtual void OnFireInput()
    {
        if (cooldowns[(int)curFireDirection] == 0 || cooldowns[(int)curFireDirection] + fireRate < Time.time)
        {
            cooldowns[(int)curFireDirection] = Time.time;
            if (curFireDirection != SlotType.Mortar)
            {
                FireCommand(curFireDirection);
            }
            else
            {
                EventManager.FireSpecial();
            }
            EventManager.CooldownChanged(1, fireRate);
            if (fireCounter <= 0 || Random.Range(0, 3) == 0)
            {
                fireCounter = 3;
                Singleton<AudioManager>.Instance.PlayOneShot(FireYell[Random.Range(0, FireYell.Length)],
                    1.5f, SoundType.Voice, Random.Range(0.95f, 1.05f));
            }
            else
            {
                fireCounter--;
            }
        }
    }

    protected void OnCameraYawChanged(float yaw)
    {
        float deviceYaw = yaw - transform.localEulerAngles.y;
        if (deviceYaw < 0)
        {
            deviceYaw += 360;
        }

        // Same 5-degree threshold and angle bands as Player. A side change reports its cooldown
        // against unscaled time and clears the cone list.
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

            if (slot != curFireDirection && availableDirections[(int)slot])
            {
                curFireDirection = slot;
                if (firingConeFx != null)
                {
                    firingConeFx.SetCone(slot);
                    
                }
                ResetConeColor();

                if (cooldowns[(int)curFireDirection] > 0)
                {
                    if (cooldowns[(int)curFireDirection] + (fastReload ? fireRate / 2 : fireRate) > Time.unscaledTime)
                    {
                        float remaining = (cooldowns[(int)curFireDirection] + (fastReload ? fireRate / 2 : fireRate) - Time.unscaledTime);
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
    /// Adds each enemy once and reports its squared distance with the in-range event.
    /// </summary>
    public void OnEnemyEnteredCone(Transform enemy)
    {
        if (enemy != null && !enemiesInCone.Contains(enemy))
            enemiesInCone.Add(enemy);

        Transform targetTransform = enemy;
        float distanceSqr = (transform.position - targetTransform.position).sqrMagnitude;

        EventManager.ShipInFiringRange(enemy, distanceSqr);

        if (firingConeFx != null)
        {
            firingConeFx.SetPulse(true);
        }
    }

    public void OnEnemyExitedCone(Transform enemy)
    {
        // Removes every copy, since Remove drops only the first match.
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

    /// <summary>
    /// Turns the pulse off without checking whether enemies remain in the cone.
    /// </summary>
    protected void ResetConeColor()
    {
        if (firingConeFx != null)
        {
            firingConeFx.SetPulse(false);
        }
    }
    
    /// <summary>
    /// Below-deck slots get the "HullCannon" prefab and all others get "DeckCannon", whatever the
    /// slot side.
    /// </summary>
    protected override GameObject GetGunForSlot(SlotType slot, bool belowDeck)
    {
        GameObject go = null;
        if (belowDeck)
        {
            go = Singleton<Database>.Instance.GetGun("HullCannon").Prefab;
        }
        else
        {
            go = Singleton<Database>.Instance.GetGun("DeckCannon").Prefab;
        }

        return go;
    }

    protected override Fireable AddFireableComponent()
    {
        Fireable fireable = gameObject.AddComponent<PlayerFireable>();
        return fireable;
    }
    
    protected override ProjectileType GetProjectileForSlot(SlotType slot)
    {
        ProjectileType projectileType = ProjectileType.Cannonball;
        
        return projectileType;
    }

    /// <summary>
    /// Damage is shared across guns while reload grows with gun count; for example, 4 guns give
    /// 0.25 damage each and a 4.5-second reload.
    /// </summary>
    protected override void GetGunValues(int gunCount, out float damage, out float fireRate, out float range)
    {
        damage = 1f / gunCount;
        fireRate = 2.5f + gunCount * 0.5f;
        this.fireRate = fireRate;
        range = 400;
    }
}
