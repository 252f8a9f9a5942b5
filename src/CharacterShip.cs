/*
 * Builds a ship from a database entry and sets up its weapons, ramming and damage response.
 * SpawnShip looks up the entry by ID, takes the ship data from the prefab's ShipObject, loads
 * saved stats for player-controlled ships, instantiates the prefab under SpawnParent (or this
 * transform), then calls InitializeShip. InitializeShip groups gun slots into one Fireable per
 * SlotType, spawns a gun object at each slot location, sorts side guns, then finds ShipInfo, sets
 * up ramming and the firing cone, and raises OnShipInitialize. Many virtual methods return neutral
 * defaults that subclasses override to supply guns, projectiles, sounds and upgrade values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Utility;
using WelbeVel;
using WelbeVel.Quests;

public class CharacterShip : Ship
{
    [Header("CharacterShip Initialization")]
    public Transform SpawnParent;
    public LayerMask FireLayer;

    public FiringConeFx firingConeFx;
    public Action OnShipStatsChanged; // Invokes when ship stats (upgrades) get loaded or loaded event raised.
    public Action OnShipInitialize;
    public FactionType Faction;

    //ship fireable components
    protected Fireable[] fireables;
    /// <summary>
    /// Cached result of the last FireCommand search; it is reused only while lastDir still matches
    /// the requested SlotType.
    /// </summary>
    private Fireable[] curFireables;
    protected SlotType lastDir;
    protected CollisionListener ramCollisionListener;

    [SerializeField]
    protected GameObject RamHitEffectPrefab;
    public ShipInfo ShipInfo { get; protected set; }
    private bool paused;
    protected Health health;

    // Ship boarding
    protected bool canBeBoarded = false;

    // Ship Data
    public ShipDataObject Data { get; protected set; }
    public ShipStats ShipSaveStats { get; protected set; }
    public string ShipID { get; protected set; }

    // subclass helpers
    public virtual bool IsPlayerController { get { return false; } }

    protected float sideSize = -1, frontSize = -1;

    // upgrade modifiers
    protected float ramDamage;
    /// <summary>
    /// Time.time of the last ram that dealt damage; OnRamCollisionEvent ignores collisions within
    /// one second of it.
    /// </summary>
    protected float lastRamTime;

    [SerializeField]
    private AudioClip ramAudioClip;

    public bool Pause
    {
        get { return paused; }
        // The setter forwards every assignment to OnPaused, even when the value is unchanged, so
        // subclasses react each time Pause is set.
        set
        {
            paused = value;
            OnPaused(paused);
        }
    }

    public Health Health
    {
        get
        {
            // Fetched lazily on first access; InitHealth also assigns this field, so both paths
            // end up sharing the same component.
            if (health == null)
            {
                health = GetComponent<Health>();
            }
            return health;
        }
    }

    public bool CanBeBoarded { get { return canBeBoarded; } }

    public virtual void SpawnShip(string ID)
    {
        // 1. retreive DB Object
        Database.Ship ship = Singleton<Database>.Instance.GetShip(ID);
        //check if valid
        if (ship != null)
        {
            // which type
            this.ShipID = ID;

            // 2. get physics from there
            ShipObject obj = ship.Prefab.GetComponent<ShipObject>();
            // Data stays unchanged when the prefab has no ShipObject, and InitializeShip then
            // returns early without building any guns.
            if (obj != null)
                this.Data = obj.ShipData;

            // Player ships load saved stats before geometry is built; Load needs Data, set just
            // above, and casts it to PlayerShipData.
            if (IsPlayerController)
                Load(string.Empty);

            // 3. instantiate geometry
            InstantiateShip(ship.Prefab);

            // 4. generic ship physics
            InitializeShip(obj);
        }
        else
            Debug.LogError("No ship was found with ID: " + ID);
    }

    protected override void OnDestroy()
    {
        if (ramCollisionListener != null) ramCollisionListener.OnCollisionEnterEvent -= OnRamCollisionEvent;
        base.OnDestroy();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Reloads stats whenever a ship is unlocked; the immediate Load does nothing while Data is
        // still null, for example before SpawnShip has run.
        HubEvents.OnUnlockShip += Load;
        Load();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Pairs with the subscription in OnEnable so a disabled ship no longer reloads on unlock
        // events.
        HubEvents.OnUnlockShip -= Load;
    }

    protected virtual void InitializeShip(ShipObject obj)
    {
        ShipDataObject init = obj != null ? obj.ShipData : null;
        if (init == null)
            return;
        Transform parent = SpawnParent != null ? SpawnParent : transform;

        // structure setup
        List<Fireable> f = new List<Fireable>();
        int gunCount = 0;
        // The total gun count across all slots feeds GetGunValues; for example two slots with 6
        // locations each give gunCount 12.
        int sides = init.GunSlots.Count;
        for (int i = 0; i < sides; ++i)
            gunCount += init.GunSlots[i].Locations.Count;

        // guns and fireables
        GetGunValues(gunCount, out float gunDamage, out float gunFireRate, out float gunRange);
        Fireable[] cmpFirables = GetComponents<Fireable>();

        Data = init;
        for (int i = 0; i < sides; ++i)
        {
            var slot = init.GunSlots[i];
            // Slots with the same SlotType share one Fireable: the local list is checked first,
            // then existing components on this object, and only then a new component is added.
            var gun = f.Find(x => x.SlotType == slot.SlotType);
            if (gun == null)
            {
                // ok we couldnt find the fireables in our list (none to none) lets see if there is any in the components
                gun = Array.Find(cmpFirables, x => x.SlotType == slot.SlotType);
                if (gun == null)
                {
                    // there was nothing we have to create it 
                    gun = AddFireableComponent();
                    gun.SlotType = slot.SlotType;
                    gun.ProjectileType = GetProjectileForSlot(gun.SlotType);
                    gun.FireLayer = FireLayer;
                    gun.FireClip = SetSoundForSlot(gun.SlotType);
                    gun.Controller = this;

                    // Only newly created Fireables receive the computed damage, fire rate and
                    // range; reused components keep the values they already had.
                    gun.SetGunValues(gunDamage, gunFireRate, gunRange);
                }
                f.Add(gun);
            }

            // now that we did all the management we create the guns
            // set guns
            GameObject gunPrefab = GetGunForSlot(gun.SlotType, slot.IsBelowDeck);
            // A slot with no gun prefab still keeps its Fireable in the list, just without any Gun
            // objects.
            if (gunPrefab == null)
                continue;


            for (int j = 0; j < slot.Locations.Count; ++j)
            {
                // instantiate cannons
                var gunn = Instantiate(gunPrefab, parent);
                gunn.transform.localPosition = slot.Locations[j];
                // Only the Y rotation comes from slot data; X and Z keep the local rotation the
                // instantiated prefab already had.
                gunn.transform.localEulerAngles = new Vector3(gunn.transform.localEulerAngles.x, slot.YRotation[j], gunn.transform.localEulerAngles.z);
                var cmp = gunn.GetComponent<Gun>();

                // YRotation is read with the same index as Locations, so it needs at least as many
                // entries.
                gun.Guns.Add(cmp);
            }
            gun.OnMyGunUpdated(); // i try to manage guns but im not so i need to call this too
        }

        // add ordered guns stuff here because why not
        SortGunPositions(f);
        // done
        fireables = f.ToArray();
        // Searches inactive children too; when no ShipInfo is found, ramming and the firing cone
        // are skipped.
        ShipInfo = parent.GetComponentInChildren<ShipInfo>(true);
        SetRamming(parent);
        CreateCones();

        if (OnShipInitialize != null)
            OnShipInitialize();
    }

    protected virtual void OnRamCollisionEvent(Collision col, Vector3 point)
    {
        // The one-second cooldown is shared across all targets: a second ram inside that window
        // plays no effect and deals no damage.
        if (Time.time - lastRamTime > 1.0f)
        {
            // Only collisions whose root object carries a CharacterShip count; hitting anything
            // else does nothing.
            var obj = col.transform.root.GetComponent<CharacterShip>();
            if (obj != null)
            {
                var hitEffect = EventManager.RequestSpawnProjectile(RamHitEffectPrefab);
                hitEffect.transform.position = point;
                StartCoroutine(DespawnRamHitEffect(hitEffect));

                lastRamTime = Time.time;
                // Plays at volume 0.75 with a random pitch between 0.75 and 1.25 so repeated rams
                // sound varied.
                Singleton<WelbeVel.Audio.AudioManager>.Instance.PlayOneShot(ramAudioClip, 0.75f, WelbeVel.Audio.SoundType.FX, UnityEngine.Random.Range(0.75f, 1.25f));
                // Damage goes to the other ship's Health and is reported as cannonball damage.
                obj.Health.TakeDamage(ramDamage, ProjectileType.Cannonball);
            }
        }
    }

    protected IEnumerator DespawnRamHitEffect(GameObject hitEffect)
    {
        // The spawned effect is handed back to EventManager after four seconds instead of being
        // destroyed here.
        yield return new WaitForSeconds(4);
        EventManager.DespawnProjectile(hitEffect);
    }

    protected virtual void OnPaused(bool state)
    {

    }

    protected virtual void SortGunPositions(List<Fireable> _fireables)
    {
        // Only Left and Right fireables are sorted; other slot types keep their instantiation
        // order.
        var sides = _fireables.FindAll(x => x.SlotType == SlotType.Left || x.SlotType == SlotType.Right);
        int sidesCount = sides.Count;
        for (int i = 0; i < sidesCount; ++i)
        {
            sides[i].Guns.Sort((x, y) =>
            {
                // Orders guns by descending local z, so the gun furthest forward comes first; for
                // example z values 1, 3, 2 become 3, 2, 1.
                if (x.transform.localPosition.z < y.transform.localPosition.z) return 1;
                else if (x.transform.localPosition.z == y.transform.localPosition.z) return 0;
                else return -1;
            });
        }
    }

    protected virtual void SetRamming(Transform parent)
    {
        // ram stuff

        if (Singleton<Account>.Instance.CurrentStoryQuestIndex > 0)
        {
            // Ramming is set up only once the account's story quest index is above zero and
            // ShipInfo defines at least one ram collider.
            if (ShipInfo != null && ShipInfo.RamColliders.Length > 0)
            {
                // Ram damage is a quarter of the Damage upgrade value; since the base CalcUpgrade
                // returns 0, it stays 0 unless a subclass overrides it.
                ramDamage = CalcUpgrade(UpgradeSlotType.Damage) / 4;
                // The listener is added to this object and reports hits only on
                // ShipInfo.RamColliders; OnDestroy removes the handler again.
                ramCollisionListener = gameObject.AddComponent<CollisionListener>();
                ramCollisionListener.SetListenedColliders(ShipInfo.RamColliders);
                ramCollisionListener.OnCollisionEnterEvent += OnRamCollisionEvent;
            }
        }
    }

    protected virtual void CreateCones()
    {
        // Only player-controlled ships get a firing cone, cloned from ShipInfo's template and
        // reset to this transform's origin.
        if (ShipInfo != null && IsPlayerController)
        {
            GameObject instancedCone = GameObject.Instantiate(ShipInfo.FiringConeFx.gameObject, transform);
            firingConeFx = instancedCone.GetComponent<FiringConeFx>();
            UtilityFunctions.ResetLocalTransform(firingConeFx.transform);
        }
    }

    /// <summary>
    /// The amount and crew arguments are not used here; the health component is reset and its OnHit
    /// event then drives OnTakenDamage.
    /// </summary>
    protected virtual void InitHealth(float amount, float crew)
    {
        health = GetComponent<Health>();
        if (health == null)
            return;
        health.ResetHealth();
        health.OnHit += OnTakenDamage;
    }

    protected virtual void FireCommand(SlotType type)
    {
        // performance enhancement, doesnt need to search the components array every time we fire
        if (lastDir != type || curFireables == null)
        {
            // The search runs on the first call and whenever the side changes; repeated firing on
            // the same side reuses the cached array.
            curFireables = Array.FindAll(fireables, x => x.SlotType == type);
            lastDir = type;
        }

        if (curFireables != null)
        {
            int count = curFireables.Length;

            if (count > 0)
            {
                for (int i = 0; i < count; ++i)
                    curFireables[i].FireCommand();
            }
        }
    }

    protected virtual void OnTakenDamage()
    {
        health.GetHealthStates(out float rHealth, out float rSpeed, out float rBoardable);

        float newModifier = rSpeed;
        // The speed ratio is capped twice. For example rSpeed 0.9, rBoardable 0.1 and impact 0
        // give a first cap of 0.4, so 0.4; rHealth 0.5 gives a second cap of 0.875, so the result
        // stays 0.4.
        float maxBoardable = Mathf.Clamp01(GetMaxHealthImpactValue() + 0.3f + rBoardable);
        if (newModifier > maxBoardable)
            newModifier = maxBoardable;

        float maxSlowdown = 0.75f + 0.25f * rHealth;
        if (newModifier > maxSlowdown)
            newModifier = maxSlowdown;

        speedModifier = newModifier;
        // The ship becomes boardable only when the modifier reaches exactly zero.
        canBeBoarded = speedModifier == 0;
    }


    /// <summary>
    /// The base impact is zero; a subclass can return more to raise the boardable cap in
    /// OnTakenDamage.
    /// </summary>
    protected virtual float GetMaxHealthImpactValue()
    {
        return 0f;
    }

    protected virtual void SetGunForSlot(SlotType slot, GameObject gun)
    {
        // look for fireable and the matching slot data
        Fireable fireable = Array.Find(GetComponents<Fireable>(), x => x.SlotType == slot);
        // Replaces all guns on the Fireable for this slot with new instances of the given prefab;
        // a Fireable and matching slot data for the slot must already exist.
        int dataIndex = Data.GunSlots.FindIndex(x => x.SlotType == slot);

        // remove old guns
        for (int i = 0; i < fireable.Guns.Count; ++i)
            Destroy(fireable.Guns[i].gameObject);
        fireable.Guns.Clear();

        // adding new ones
        for (int i = 0; i < Data.GunSlots[dataIndex].Locations.Count; ++i)
        {
            var trans = SpawnParent != null ? SpawnParent : _transform;
            GameObject instance = GameObject.Instantiate(gun, trans);
            instance.transform.localPosition = Data.GunSlots[dataIndex].Locations[i];
            // Unlike InitializeShip, X and Z rotation are reset to zero here.
            instance.transform.localEulerAngles = new Vector3(0, Data.GunSlots[dataIndex].YRotation[i], 0);
            Gun instanceG = instance.GetComponent<Gun>();
            fireable.Guns.Add(instanceG);
        }
        fireable.OnMyGunUpdated();
    }

    protected virtual void ToggleTargetInCone(bool state, bool doFade)
    {
        Color color = state ? Color.red : Color.white;
    }

    protected virtual AudioClip SetSoundForSlot(SlotType slot)
    {
        return null;
    }

    protected virtual void InstantiateShip(GameObject ship)
    {
        // Geometry is placed at the parent's origin with no rotation, then handed to SetShipLayer.
        Transform parent = SpawnParent != null ? SpawnParent : _transform;
        GameObject instanceShip = Instantiate(ship, parent);
        var trans = instanceShip.transform;
        trans.localPosition = Vector3.zero;
        trans.localEulerAngles = Vector3.zero;
        SetShipLayer(instanceShip);
    }

    /// <summary>
    /// These defaults ignore gunCount: every gun gets damage 1, fire rate 1 and range 400.
    /// </summary>
    protected virtual void GetGunValues(int gunCount, out float damage, out float fireRate, out float range)
    {
        damage = 1;
        fireRate = 1;
        range = 400;
    }

    protected virtual GameObject GetGunForSlot(SlotType slot, bool isBelowDeck)
    {
        GameObject gun = null;
        string currentPlayerGun = Singleton<Account>.Instance.CurrentGunUpgradeId.Property;
        // An equipped gun upgrade overrides the defaults for every slot, mortars included; if the
        // upgrade ID is not found, null is returned and the slot gets no guns.
        if (currentPlayerGun != string.Empty)
        {
            GunModifiere gunMod = Singleton<Database>.Instance.GetGunUpgrade(currentPlayerGun);
            if (gunMod != null)
            {
                gun = isBelowDeck ? gunMod.BelowDeckGunMesh.gameObject : gunMod.GunMesh.gameObject;
            }
            return gun;
        }

        // Without an upgrade, below-deck slots use the hull cannon, deck slots the deck cannon and
        // mortar slots the mortar, each looked up by name in the database.
        if (slot != SlotType.Mortar)
        {
            if (isBelowDeck)
                gun = Singleton<Database>.Instance.GetGun("HullCannon").Prefab;
            else
                gun = Singleton<Database>.Instance.GetGun("DeckCannon").Prefab;
        }
        else
        {
            gun = Singleton<Database>.Instance.GetGun("Mortar").Prefab;
        }

        return gun;
    }

    protected virtual ProjectileType GetProjectileForSlot(SlotType slot)
    {
        ProjectileType ptype = ProjectileType.None;
        return ptype;
    }

    protected virtual void SetShipLayer(GameObject go)
    {

    }

    #region UPGRADE_STUFF
    public virtual float CalcUpgrade(UpgradeSlotType slotType)
    {
        // override this in charactership and playership and my split the calculations


        return 0;
    }

    protected virtual Fireable AddFireableComponent()
    {
        return gameObject.AddComponent<Fireable>();
    }

    public virtual void Save()
    {
        // Saves under the name of the ship data asset, so Data must be a PlayerShipData, then
        // notifies stat listeners.
        ShipStats.SaveStats(((PlayerShipData)Data).name, ShipSaveStats);
        ShipStatsChanged();
    }

    public virtual void Load(string id = "")
    {
        if (Data != null)
        {
            // fetching ship
            ShipSaveStats = ((PlayerShipData)Data).GetShipStats();
            ShipStatsChanged();
        }
    }

    public virtual void ShipStatsChanged()
    {
        if (OnShipStatsChanged != null)
            OnShipStatsChanged();
    }
    #endregion
}
