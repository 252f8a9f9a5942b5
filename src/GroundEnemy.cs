/*
 * A stationary enemy built on the ship controller. In Start it may register with EventManager,
 * then sets up health and builds its guns from shipData; fireables it creates are tracked in
 * enemyFireables. When the player enters a firing cone it updates every fireable's target, fires
 * once, and fires again every half second until the player leaves or it dies. A killing hit
 * disables the fireables and hides their guns, and death hides the selection circle.
 */
#region

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.Utility;

#endregion

public class GroundEnemy : CharacterShip
{
    /// <summary>
    /// Filled in the same order as fireables. The cone handlers index it up to fireables.Length, so
    /// every fireable must have come from AddFireableComponent.
    /// </summary>
    private readonly List<EnemyFireable> enemyFireables = new List<EnemyFireable>();
    public int Level;
    public string Name;
    public bool LocalisedName;
    public float Damage;
    public ShipObject shipData;

    /// <summary>
    /// When false, the spawner must call ManuallyRegisterEnemy instead.
    /// </summary>
    [SerializeField]
    protected bool registerOnStart = true;
    protected float difficultyModifier = 1f;

    [Header("Enemy Helpers")]
    public GameObject SelectedCircle;

    protected override void Start()
    {
        base.Start();

        if (registerOnStart)
        {
            EventManager.RegisterEnemy(_transform);
        }

        InitHealth(0.0f, 0.0f);
        InitializeShip(shipData);
    }

    /// <summary>
    /// The int is cast straight to SlotType. Every fireable gets SetTarget(false) before the first
    /// shot, and firing starts only while the enemy is alive.
    /// </summary>
    public virtual void OnPlayerEnteredCone(int dir)
    {
        var dir2 = (SlotType) dir;
        int i = 0;
        for (int count = fireables.Length; i < count; ++i)
        {
            enemyFireables[i].SetTarget(false);
        }

        if (health.IsAlive())
        {
            FireCommand(dir2);
            StartCoroutine("RepeatingFireCommand");
        }
    }





    /// <summary>
    /// Stops the half-second repeat by name and sets every fireable's target back to true.
    /// </summary>
    public void OnPlayerExitedCone()
    {
        StopCoroutine("RepeatingFireCommand");

        int i = 0;
        for (int count = fireables.Length; i < count; ++i)
        {
            enemyFireables[i].SetTarget(true);
        }
    }

    /// <summary>
    /// Reuses one cached wait and fires toward lastDir. It never ends by itself, so it must be
    /// stopped by name.
    /// </summary>
    private IEnumerator RepeatingFireCommand()
    {
        WaitForSeconds waitForSeconds = new WaitForSeconds(0.5f);
        while (true)
        {
            yield return waitForSeconds;
            FireCommand(lastDir);
        }
    }

    /// <summary>
    /// Only a killing hit disables every fireable and hides its guns.
    /// </summary>
    protected override void OnTakenDamage()
    {
        base.OnTakenDamage();
        if (!health.IsAlive())
        {
            StopCoroutine("RepeatingFireCommand");
        }
        else
        {
            return;
        }
        int i = 0;
        for (int count = fireables.Length; i < count; ++i)
        {
            fireables[i].enabled = false;
            
            for (int j = 0, count2 = fireables[i].Guns.Count; j < count2; j++)
            {
                fireables[i].Guns[j].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Adds the death handler each time health is initialised.
    /// </summary>
    protected override void InitHealth(float amount, float crew)
    {
        base.InitHealth(amount, crew);

        health.OnDeath += Health_OnDeath;
    }

    private void Health_OnDeath()
    {
        if (SelectedCircle != null)
        {
            SelectedCircle.SetActive(false);
        }
    }

    protected virtual float GetDifficultyModifier()
    {
        return EventManager.RequestDifficulty();
    }

    /// <summary>
    /// The slot is ignored: below-deck positions get the hull cannon, all others the deck cannon.
    /// </summary>
    protected override GameObject GetGunForSlot(SlotType slot, bool belowDeck)
    {
        GameObject gun = null;

        if (belowDeck)
        {
            gun = Singleton<Database>.Instance.GetGun("HullCannon").Prefab;
        }
        else
        {
            gun = Singleton<Database>.Instance.GetGun("DeckCannon").Prefab;
        }

        return gun;
    }

    protected override ProjectileType GetProjectileForSlot(SlotType slot)
    {
        ProjectileType result = ProjectileType.Cannonball;
        return result;
    }

    /// <summary>
    /// Damage is split across the guns, and fireRate grows with their number. For example, Damage
    /// 30 with 3 guns gives 10 per gun, fireRate 2.5+1.5 = 4, and range 400.
    /// </summary>
    protected override void GetGunValues(int gunCount, out float damage, out float fireRate, out float range)
    {
        damage = Damage / gunCount;
        fireRate = 2.5f + (float) gunCount * 0.5f;
        range = 400f;
    }


    /// <summary>
    /// Needs at least two sail animators. The first lowers its sails above speed 2, the second
    /// above speed 10, in either direction.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (ShipInfo != null)
        {
            ShipInfo.SailAnim[0].SetBool("LowerSails", Mathf.Abs(Speed) > 2.0f);
            ShipInfo.SailAnim[1].SetBool("LowerSails", Mathf.Abs(Speed) > 10.0f);
        }
    }



    /// <summary>
    /// Left empty, so no ship model is instantiated; the enemy uses its existing hierarchy.
    /// </summary>
    protected override void InstantiateShip(GameObject ship)
    {
    }

    protected override void SetShipLayer(GameObject go)
    {
        go.SetLayerRecursively(LayerMask.NameToLayer("Enemy"), LayerMask.NameToLayer("Guns"));
    }

    protected override Fireable AddFireableComponent()
    {
        EnemyFireable previouslyAssigned = gameObject.AddComponent<EnemyFireable>();
        enemyFireables.Add(previouslyAssigned);
        return previouslyAssigned;
    }

    /// <summary>
    /// Registers only when Start did not, so the enemy is never registered twice this way.
    /// </summary>
    public void ManuallyRegisterEnemy()
    {
        if (!registerOnStart)
        {
            EventManager.RegisterEnemy(_transform);
        }
    }
}
