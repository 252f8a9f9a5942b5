/*
 * Enemy ship that, on Start, spawns its geometry from its ShipType name, gives the behavior tree
 * the Player-tagged object as Target, and registers with EventManager. Its overrides supply
 * EnemyFireable components, cannonball projectiles, hull or deck cannons, and per-gun values split
 * from Damage. While the player is inside a firing cone it fires at once and then every half
 * second. On death it hides the selection circle and, when enabled, applies faction affinity
 * rewards.
 */
using BehaviorDesigner.Runtime;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.Utility;
using WelbeVel.Quests;

public class Enemy : EnemyShip
{
    public bool IsBoss = false;
    public ShipType ShipType;
    public int Level;
    public string Name;
    public bool LocalisedName;   
    public float Damage;

    private EnemyShipData shipData;
    private PlayerShipData playerData;
    private bool beingBoarded;
    protected float difficultyModifier = 1;
    protected List<EnemyFireable> enemyFireables = new List<EnemyFireable>();

    /// <summary>
    /// Filled lazily by the behaviorTree property from the first BehaviorTree found in children.
    /// </summary>
    BehaviorTree bt;

    protected BehaviorTree behaviorTree
    {
        get
        {
            if (bt == null)
            {
                bt = GetComponentInChildren<BehaviorTree>();
            }
            return bt;
        }
    }

    public bool AffectsAffinity = true;

    [Header("Enemy Helpers")]
    public GameObject SelectedCircle;

    /// <summary>
    /// Subclasses can return false to skip registering with EventManager in Start.
    /// </summary>
    protected virtual bool registerOnStart { get { return true; } }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    protected override void Start()
    {
        // The ship is spawned right after base startup, with the ShipType enum name used as the
        // database ID.
        base.Start();

        // 0. creating the ship
        SpawnShip(ShipType.ToString());

        // 1. registering behavior tree
        SharedGameObject player = new SharedGameObject();
        player.Value = GameObject.FindGameObjectWithTag("Player");
        if (behaviorTree != null)
            behaviorTree.SetVariable("Target", player);

        // 2. registering on world
        if (registerOnStart)
            EventManager.RegisterEnemy(transform);
    }

    protected override void InitializeShip(ShipObject obj)
    {
        if (obj == null)
            return;
        shipData = obj.EnemyData as EnemyShipData;
        playerData = obj.ShipData as PlayerShipData;
        // Health events are hooked before base.InitializeShip builds guns, so damage and death
        // handlers are in place once the ship is ready.
        InitHealth(0, 0);
        base.InitializeShip(obj);
        if (ShipInfo != null)
        {
            // Sails are set from Faction only after ShipInfo has been found by the base
            // initialization.
            ShipInfo.SetSails(Faction);
        }
    }

    protected override void OnPaused(bool state)
    {
        base.OnPaused(state);
        // Pausing disables the behavior tree, and unpausing enables it again.
        if (behaviorTree != null) behaviorTree.enabled = !state;
    }

    public virtual void OnPlayerEnteredCone(int dir)
    {
        SlotType type = (SlotType)dir;

        int count = fireables.Length;

        for (int i=0; i < count; ++i)
        {
            enemyFireables[i].SetTarget(false);
        }


        // Firing starts only while the ship is alive and not boardable: one volley right away,
        // then RepeatingFireCommand repeats it every half second.
        if (!canBeBoarded && health.IsAlive())
        {
            FireCommand(type);
            StartCoroutine("RepeatingFireCommand");
        }
    }

    public virtual void OnPlayerExitedCone()
    {
        // The loop is started and stopped by name, which is what lets this call find it.
        StopCoroutine("RepeatingFireCommand");
        int count = fireables.Length;
        for (int i = 0; i < count; ++i)
        {
            enemyFireables[i].SetTarget(true);
        }
    }

    IEnumerator RepeatingFireCommand()
    {
        WaitForSeconds wait = new WaitForSeconds(0.5f);
        while (true)
        {
            yield return wait;
            // Repeats on lastDir, the side most recently passed to FireCommand.
            FireCommand(lastDir);
        }
    }

    protected override void OnTakenDamage()
    {
        base.OnTakenDamage();

        // you're dead
        if (!health.IsAlive())
        {
            // Stops the firing loop once health reports the ship is no longer alive.
            StopCoroutine("RepeatingFireCommand");
        }

        // damaging guns
        int count = fireables.Length;
        for (int i = 0; i < count; ++i)
            fireables[i].enabled = false;
    }

    protected override void InitHealth(float amount, float crew)
    {
        base.InitHealth(amount, crew);

        // Adds the death handler on top of the OnHit subscription made by the base method.
        health.OnDeath += Health_OnDeath;
    }

    public void BoardingTriggered(bool state)
    {
        EventManager.BoardingTriggered(state, health);
        beingBoarded = state;
    }

    private void Health_OnDeath()
    {
        if (SelectedCircle != null)
        {
            SelectedCircle.SetActive(false);
        }

        if (AffectsAffinity)
        {
            // Affinity rewards are looked up for this ship's Faction and saved right away.
            NationsManager.AddAffinity(NationsManager.GetRelationRewards(Faction, false));
            NationsManager.Save();
        }
    }



    #region OVERRIDEN_METHODS
    /// <summary>
    /// Difficulty comes from EventManager by default; EndlessAI overrides this to return its stored
    /// modifier.
    /// </summary>
    protected virtual float GetDifficultyModifier()
    {
        return EventManager.RequestDifficulty();
    }

    protected override void OnDestroy()
    {
        // The agent is stopped only while it is on a NavMesh.
        if (Navigator.isOnNavMesh)
            Navigator.Stop();

        base.OnDestroy();
    }

    protected override GameObject GetGunForSlot(SlotType slot, bool belowDeck)
    {
        GameObject gun = null;
        if (belowDeck)
            gun = Singleton<Database>.Instance.GetGun("HullCannon").Prefab;
        else
            gun = Singleton<Database>.Instance.GetGun("DeckCannon").Prefab;
        return gun;
    }

    protected override ProjectileType GetProjectileForSlot(SlotType slot)
    {
        ProjectileType ptype = ProjectileType.Cannonball;

        return ptype;
    }

    protected override void GetGunValues(int gunCount, out float damage, out float fireRate, out float range)
    {
        // Damage is split evenly across the guns, and more guns raise the fire rate value; for
        // example Damage 80 with 8 guns gives 10 per gun and a fire rate of 6.5.
        damage = Damage / (float)gunCount;
        fireRate = 2.5f + gunCount*0.5f;
        range = 400;
    }

    protected override void Update()
    {
        base.Update();
        if (ShipInfo != null)
        {
            // The first sail animator lowers its sails above speed 2 and the second above 10, so
            // sails drop in two stages; both indices must exist.
            ShipInfo.SailAnim[0].SetBool("LowerSails", ((Mathf.Abs(Speed)) > 2));
            ShipInfo.SailAnim[1].SetBool("LowerSails", (Mathf.Abs(Speed) > 10));
        }
    }

    public void SetNavAgentPriority(int prio)
    {
        Navigator.avoidancePriority = prio;
    }

    protected override void InstantiateShip(GameObject ship)
    {
        base.InstantiateShip(ship);
    }

    protected override void SetShipLayer(GameObject go)
    {
        // Puts the spawned ship on the Enemy layer using the utility's Guns layer argument, then
        // adds IsShipVisible to the mesh renderer's object.
        UtilityFunctions.SetLayerRecursively(go, LayerMask.NameToLayer("Enemy"), LayerMask.NameToLayer("Guns"));
        go.GetComponent<ShipInfo>().MeshRenderer.gameObject.AddComponent<IsShipVisible>();
    }


    protected override Fireable AddFireableComponent()
    {
        var en = gameObject.AddComponent<EnemyFireable>();
        // Tracked in enemyFireables so the cone enter and exit handlers can reach each enemy
        // fireable.
        enemyFireables.Add(en);
        return en;
    }

    #endregion
}
