/*
 * A ground settlement whose guns rotate toward targets. It detaches from its parent on Awake and
 * builds its guns in Start, registering with EventManager only the first time the player comes
 * into range. InitializeShip creates one rotating fireable per distinct slot type and places a
 * ground cannon at each slot location with its angle and rotation limit. It also scales health and
 * damage by the current enemy's level and the account's dynamic difficulty. While the player is in
 * range, every frame tells each rotating fireable to fire.
 */
#region

using System.Collections.Generic;
using UnityEngine;
using WelbeVel;

#endregion

public class GroundEnemySettlement : GroundEnemy
{
    public GunRotating[] Guns;
    private readonly List<GroundRotatingFireable> groundFireables = new List<GroundRotatingFireable>();
    private bool registeredAsEnemy;
    private bool targetInRange;

    /// <summary>
    /// Detaches before base.Awake, leaving the object at the scene root; SetParent keeps its world
    /// position by default.
    /// </summary>
    protected override void Awake()
    {
        transform.SetParent(null);
        base.Awake();
        registeredAsEnemy = false;
    }

    /// <summary>
    /// Replaces the base Start entirely: no base.Start, no InitHealth and no registration here.
    /// </summary>
    protected override void Start()
    {
        InitializeShip(shipData);

    }

    public virtual void OnPlayerEnterRange()
    {
        targetInRange = true;

        if (!registeredAsEnemy)
        {
            EventManager.RegisterEnemy(_transform);
            registeredAsEnemy = true;
        }

    }



    public virtual void OnPlayerExitRange()
    {
        targetInRange = false;
    }

    /// <summary>
    /// Skips base.Update, so the sail animation and other base per-frame work do not run.
    /// </summary>
    protected override void Update()
    {
        if (targetInRange)
        {
            FireCommand(SlotType.Range);
        }
    }

    /// <summary>
    /// The slot type is ignored. Each rotating fireable gets its own FireCommand, walked from last
    /// to first.
    /// </summary>
    protected override void FireCommand(SlotType type)
    {
        for (int count = groundFireables.Count - 1; count >= 0; --count)
        {
            groundFireables[count].FireCommand();
        }
    }

    /// <summary>
    /// Level is clamped to 1–100, and the floored dynamic difficulty is added to it. Example: level
    /// 5 and DynamicDifficulty 2.7 give difficulty 7, so damage = data.Damage + 7 and health =
    /// data.Health + (2 + 0.0175)·5 ≈ +10.09. With no current enemy, damage is +1 and health
    /// +2.0035. This needs Data to be EnemyShipData and an EnemyHealth component, and it also
    /// resets that health.
    /// </summary>
    protected override void GetGunValues(int gunCount, out float damage, out float fireRate, out float range)
    {
        MissionMap.EnemyShipData enemyShip = PlayerData.CurrentEnemy;

        int enemyLevel = 1;
        float dynamicDifficulty = 1.0f;

        if (enemyShip != null)
        {
            enemyLevel = Mathf.Clamp(enemyShip.Level, 1, 100);

            dynamicDifficulty = enemyLevel + Mathf.FloorToInt(Singleton<Account>.Instance.DynamicDifficulty);
        }

        Level = enemyLevel;

        var data = Data as EnemyShipData;

        var healthLocal = GetComponent<EnemyHealth>();

        damage = data.Damage + 1.0f * dynamicDifficulty;

        float health = data.Health + (2f + 0.0035f * enemyLevel) * enemyLevel;

        healthLocal.StartHealth = health;
        healthLocal.ResetHealth();
        fireRate = data.FireRate;
        range = data.Range;
    }

    /// <summary>
    /// Without enemy data it returns before building anything. Guns go under SpawnParent when one
    /// is set.
    /// </summary>
    protected override void InitializeShip(ShipObject obj)
    {
        ShipDataObject enemyData = obj != null ? obj.EnemyData : null;

        if (enemyData == null)
        {
            return;
        }

        Transform transform = this.SpawnParent != null ? this.SpawnParent : this.transform;
        List<Fireable> list = new List<Fireable>();
        int item = 0;
        int count = enemyData.GunSlots.Count;
        for (int i = 0; i < count; i++)
        {
            // The total gun count over all slots is summed first, because GetGunValues divides or
            // scales by it.
            item += enemyData.GunSlots[i].Locations.Count;
        }

        // Assigned before GetGunValues, which reads Data.
        this.Data = enemyData;
        float damage;
        float fireRate;
        float range;
        this.GetGunValues(item, out damage, out fireRate, out range);
        for (int j = 0; j < count; j++)
        {
            ShipDataObject.GunSlot slot = enemyData.GunSlots[j];
            // Slots that share a slot type reuse the first fireable created for that type, so all
            // their guns fire together with one set of values.
            GroundRotatingFireable groundRotatingFireable = list.Find((Fireable x) => x.SlotType == slot.SlotType) as GroundRotatingFireable;
            if (groundRotatingFireable == null)
            {
                groundRotatingFireable = this.AddGroundFireableComponent();
                groundRotatingFireable.SlotType = slot.SlotType;
                groundRotatingFireable.ProjectileType = this.GetProjectileForSlot(groundRotatingFireable.SlotType);
                groundRotatingFireable.FireLayer = this.FireLayer;
                groundRotatingFireable.FireClip = this.SetSoundForSlot(groundRotatingFireable.SlotType);
                groundRotatingFireable.Controller = this;
                groundRotatingFireable.SetGunValues(damage, fireRate, range);
                list.Add(groundRotatingFireable);
            }
            GameObject gunForSlot = this.GetGunForSlot(groundRotatingFireable.SlotType, false);

            if (gunForSlot != null)
            {
                // Locations, YRotation and RotationLimit are read with the same index, so both
                // lists must be at least as long as Locations.
                for (int k = 0; k < slot.Locations.Count; k++)
                {
                    GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(gunForSlot, transform);
                    gameObject.transform.localPosition = slot.Locations[k];
                    gameObject.transform.localEulerAngles = new Vector3(0f, slot.YRotation[k], 0f);
                    GunRotating component = gameObject.GetComponent<GunRotating>();
                    component.SetRotationLimit(slot.RotationLimit[k]);
                    groundRotatingFireable.RotatingGuns.Add(component);
                }
                // Called once after all of this slot's guns have been added.
                groundRotatingFireable.OnMyGunUpdated();
            }
        }
        // Replaces fireables with the ones just built. ShipInfo is searched among inactive
        // children too.
        this.fireables = list.ToArray();
        this.ShipInfo = transform.GetComponentInChildren<ShipInfo>(true);
        this.SetRamming(transform);
        this.CreateCones();
        if (OnShipInitialize != null)
        {
            OnShipInitialize();
        }
    }

    /// <summary>
    /// Tracked in groundFireables, which FireCommand iterates.
    /// </summary>
    protected virtual GroundRotatingFireable AddGroundFireableComponent()
    {
        GroundRotatingFireable previouslyAssigned = gameObject.AddComponent<GroundRotatingFireable>();
        groundFireables.Add(previouslyAssigned);
        return previouslyAssigned;
    }

    protected override GameObject GetGunForSlot(SlotType slot, bool belowDeck)
    {
        return Singleton<Database>.Instance.GetGun("GroundCannon").Prefab;
    }
}
