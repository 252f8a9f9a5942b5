/*
 * Shows a player ship in a menu scene. SpawnShip(ID) resolves the ship's prefab and data and calls
 * Load; the scene object is built only on the first OnSelect, by the parameterless SpawnShip.
 * Highlighting an upgrade slot swaps shared materials on the guns, hull or sails between their
 * defaults and lazily built selected copies, and Update pulses `_blend` on whichever selected
 * copies exist. UpdateSails applies the skin and the sail decal from the save stats after spawning
 * and on every stats change. Selecting sets the account's camera zoom and sets the sails'
 * LowerSails flag through staggered delayed calls; deselecting clears it.
 */
#region

using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using WelbeVel;
using WelbeVel.Garage;

#endregion

public class GaragePlayer : CharacterShip, IGarageItem
{
    /// <summary>
    /// One shader serves both the gun highlight material and every hull highlight material.
    /// </summary>
    public Shader selectedShader;
    public Shader SailSelectedShader;
    public Shader LockedShader;
    /// <summary>
    /// Set to true only when SpawnShip finds a mesh renderer. Until then OnGunUpgradeId returns at
    /// once.
    /// </summary>
    protected bool _initialized;
    public bool ShouldSkipInMenu;
    protected Tween[] _sailTweens;
    /// <summary>
    /// Static, so all instances share one gun highlight material, built from whichever instance
    /// reads it first.
    /// </summary>
    protected static Material _seletedGunMaterial;
    protected Material[] _shiptMaterial;
    protected List<GameObject> _SelectedGuns = new List<GameObject>();
    protected List<GameObject> _DisabledGuns = new List<GameObject>();
    protected List<Renderer> _sails = new List<Renderer>();
    protected Material _defaultSailMaterial;
    protected Material _seletedSailMaterial;
    protected Material[] _defaultShipMaterial;
    protected Material[] _LockedShaderMaterial;
    public Material DefaultSailMaterial;

    public Material DefaultGunMaterial;
    protected float timer;
    protected string gunId;
    protected int zoomDistance;

    public override bool IsPlayerController
    {
        get { return true; }
    }

    // The shown ship's own stat, from its data and save stats (the crew page's maximum).
    public override float CalcUpgrade(UpgradeSlotType slotType)
    {
        return RewardManager.CalcUpgrade(slotType, PlayerShipData, ShipSaveStats);
    }

    public PlayerShipData PlayerShipData { get; protected set; }
    public bool IsSailOpen { get; protected set; }

    /// <summary>
    /// Created once and never rebuilt. Later instances reuse the first instance's shader and
    /// DefaultGunMaterial texture.
    /// </summary>
    protected Material SeletedGunMaterial
    {
        get
        {
            if (_seletedGunMaterial != null) return _seletedGunMaterial;
            _seletedGunMaterial = new Material(selectedShader);
            _seletedGunMaterial.SetTexture("_MainTex", DefaultGunMaterial.GetTexture("_MainTex"));

            return _seletedGunMaterial;
        }
    }

    /// <summary>
    /// The material is created once, but its main texture and decal are copied again from
    /// `_defaultSailMaterial` on every read. This keeps the highlight matching the current sail.
    /// </summary>
    protected Material SeletedSailMaterial
    {
        get
        {
            if (_seletedSailMaterial == null)
            {
                _seletedSailMaterial = new Material(SailSelectedShader);
            }

            if (_defaultSailMaterial != null)
            {
                _seletedSailMaterial.SetTexture("_MainTex", _defaultSailMaterial.GetTexture("_MainTex"));
                _seletedSailMaterial.SetTexture("_Decal", _defaultSailMaterial.GetTexture("_Decal"));
            }

            return _seletedSailMaterial;
        }
    }

    /// <summary>
    /// Returns null until SpawnShip has stored `_defaultShipMaterial`; SetShipShader ignores a null
    /// array. Once built, it holds one highlight material per hull material, in the same order,
    /// each reusing that slot's main texture.
    /// </summary>
    protected Material[] ShipSeletedMaterial
    {
        get
        {
            if (_shiptMaterial == null && _defaultShipMaterial != null)
            {
                _shiptMaterial = new Material[_defaultShipMaterial.Length];
                for (int i = 0; i < _shiptMaterial.Length; i++)
                {
                    _shiptMaterial[i] = new Material(selectedShader);
                    _shiptMaterial[i].SetTexture("_MainTex", _defaultShipMaterial[i].GetTexture("_MainTex"));
                }
            }

            return _shiptMaterial;
        }
    }

    /// <summary>
    /// Needs `_defaultShipMaterial` to be set by SpawnShip before its first read, because it sizes
    /// the array from it without a check.
    /// </summary>
    protected Material[] LockedShaderMaterial
    {
        get
        {
            if (_LockedShaderMaterial == null)
            {
                _LockedShaderMaterial = new Material[_defaultShipMaterial.Length];
                for (int i = 0; i < _LockedShaderMaterial.Length; i++)
                {
                    _LockedShaderMaterial[i] = new Material(LockedShader);
                    _LockedShaderMaterial[i].SetTexture("_MainTex", _defaultShipMaterial[i].GetTexture("_MainTex"));
                }
            }

            return _LockedShaderMaterial;
        }
    }

    private MeshRenderer sr;
    private Material defaultSkinMat;

    /// <summary>
    /// On its first successful read, takes ShipInfo's renderer and records the material it has at
    /// that moment as the default skin. UpdateSails restores that material when no skin is chosen.
    /// </summary>
    private MeshRenderer skinRenderer
    {
        get
        {
            if (sr == null && ShipInfo != null)
            {
                sr = ShipInfo.MeshRenderer;
                defaultSkinMat = sr.sharedMaterial;
            }

            return sr;
        }
        set { sr = value; }
    }

    /// <summary>
    /// The immediate OnGunUpgradeId call syncs with the current account value. Before the ship has
    /// spawned it does nothing, because `_initialized` is false.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        Singleton<Account>.Instance.CurrentGunUpgradeId.OnChanged += OnGunUpgradeId;
        HubEvents.OnSailsSelected += HubEvents_OnSailsSelected;
        OnGunUpgradeId();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Singleton<Account>.Instance.CurrentGunUpgradeId.OnChanged -= OnGunUpgradeId;
        HubEvents.OnSailsSelected -= HubEvents_OnSailsSelected;
    }


    /// <summary>
    /// Calls UpdateGunSet only when the account's gun upgrade id differs from the last one seen,
    /// then records the new id.
    /// </summary>
    protected void OnGunUpgradeId()
    {
        if (!_initialized)
            return;

        if (gunId != Singleton<Account>.Instance.CurrentGunUpgradeId.Property)
        {
            UpdateGunSet();
        }

        gunId = Singleton<Account>.Instance.CurrentGunUpgradeId.Property;
    }

    /// <summary>
    /// Replaces the base physics step with an idle sway. The nested cosines keep the tilt within
    /// about ±1.2° on x and ±1° on y; at time 0, for example, x = cos(3)·1.2 ≈ −1.19°. Each step
    /// also moves the ship up or down by up to 0.003 units, following cos(0.4·t).
    /// </summary>
    protected override void FixedUpdate()
    {
        float xOut = Mathf.Cos(Mathf.Cos(Time.time*0.2f)*2.0f + Mathf.Cos(Time.time*0.2f))*1.2f;
        float yOut = Mathf.Cos(-Mathf.Cos(Time.time*0.2f)*2.0f + Mathf.Cos(Time.time*0.1f));
        float zOut = Mathf.Cos(-Mathf.Cos(Time.time*0.2f)*2.0f + Mathf.Cos(Time.time*0.1f));

        _transform.localRotation = Quaternion.Euler(new Vector3(xOut, yOut, 0));
        _transform.position += new Vector3(0.0f, Mathf.Cos(Time.time*0.4f)*0.003f, 0.0f);
    }

    private bool fetchGunMaterial = true;

    /// <summary>
    /// Only records the prefab and data here; building the ship waits for the parameterless
    /// SpawnShip. An unknown ID is logged and nothing changes.
    /// </summary>
    public override void SpawnShip(string ID)
    {
        Database.Ship shipData = Singleton<Database>.Instance.GetShip(ID);

        if (shipData != null)
        {
            ShipID = ID;
            prefab = shipData.Prefab;

            var ship = prefab.GetComponent<ShipObject>();
            if (ship != null)
            {
                Data = ship.ShipData;
            }

            PlayerShipData = (PlayerShipData) ship.ShipData;

            Load(string.Empty);
        }
        else
        {
            Debug.LogError("No ship was found with ID: " + ID);
        }
    }

    private bool spawned;
    private GameObject prefab;

    /// <summary>
    /// Makes a fresh copy of DefaultSailMaterial, so later texture and dissolve changes never touch
    /// the asset.
    /// </summary>
    public void SpawnShip()
    {
        fetchGunMaterial = true;
        _defaultSailMaterial = new Material(DefaultSailMaterial);
        gunId = Singleton<Account>.Instance.CurrentGunUpgradeId.Property;

        InstantiateShip(prefab);
        InitializeShip(prefab.GetComponent<ShipObject>());

        if (ShipInfo != null)
        {
            // Captured before any skin swap, so the hull's "default" materials are the prefab's
            // own.
            _defaultShipMaterial = ShipInfo.MeshRenderer.sharedMaterials;

            skinRenderer = ShipInfo.MeshRenderer;
            defaultSkinMat = skinRenderer.sharedMaterial;

            // An empty skin id and "Default" both mean the prefab skin is kept.
            if (ShipInfo.MeshRenderer != null && !string.IsNullOrEmpty(ShipSaveStats.SkinId) &&
                ShipSaveStats.SkinId != "Default")
            {
                Database.Skin skin = Singleton<Database>.Instance.GetSkin(ShipSaveStats.SkinId);
                if (skin != null)
                    ShipInfo.MeshRenderer.sharedMaterial = skin.Material;
            }

            if (ShipInfo.MeshRenderer != null)
            {
                var childCount = ShipInfo.MeshRenderer.transform.childCount;

                // Every sail gets the same shared material. The texture is overwritten on each
                // pass, so the last sail's main texture is the one that stays.
                foreach (SkinnedMeshRenderer sail in ShipInfo.MeshSails)
                {
                    _defaultSailMaterial.SetTexture("_MainTex", sail.material.GetTexture("_MainTex"));
                    sail.sharedMaterial = _defaultSailMaterial;
                    _sails.Add(sail);
                }

                // Sets the dissolve from the damage curve at 1.0, clamped to 0–1.
                _defaultSailMaterial.SetFloat("_Dissolve",
                    Mathf.Clamp01(PlayerShipData.SailsDamageCurve.Evaluate(1.0f)));

                // Set before UpdateSails and before any gun-upgrade sync, so both now act on the
                // spawned ship.
                _initialized = true;
                UpdateSails();
            }
            else
            {
                Debug.LogError("ShipInfo MeshRenderer in " + Data.UIFriendlyName + " is NULL");
            }
        }
        else
        {
            Debug.LogError("ShipInfo in " + Data.UIFriendlyName + " is NULL");
        }
    }

    /// <summary>
    /// Returns false only when ShipInfo requires a treasure and the account's collected list lacks
    /// its TreasureID. With no ShipInfo the result is true.
    /// </summary>
    public bool TreasureRequirementMet()
    {
        if (ShipInfo != null && ShipInfo.TreasureRequirement &&
            Singleton<Account>.Instance.CollectedTreasures.Property.FindIndex(
                x => (x == ShipInfo.TreasureID)) == -1)
            return false;

        return true;
    }

    protected void UpdateGunSet()
    {
    }

    protected override void SortGunPositions(List<Fireable> _fireables)
    {
    }

    protected override void SetRamming(Transform parent)
    {
    }

    /// <summary>
    /// Gives every MeshRenderer under every gun of every fireable the same shared material.
    /// </summary>
    protected void SetGunShader(Material mat)
    {
        foreach (Fireable fireable in fireables)
        {
            foreach (Gun gun in fireable.Guns)
            {
                if (gun != null)
                {
                    var gunGeom = gun.GetComponentsInChildren<MeshRenderer>();
                    foreach (MeshRenderer gunGeometry in gunGeom)
                    {
                        gunGeometry.sharedMaterial = mat;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Damage highlights the guns, Hull the hull and Speed the sails; other slot types change
    /// nothing. Resetting timer restarts the pulse at its peak: blend at timer 0 is (1+1)/2·0.5 =
    /// 0.5.
    /// </summary>
    public void CreateNewSet(UpgradeSlotType slot, int level, bool selected)
    {
        switch (slot)
        {
            case UpgradeSlotType.Damage:
                SetGunShader(selected ? SeletedGunMaterial : DefaultGunMaterial);
                break;
            case UpgradeSlotType.Hull:
                SetShipShader(selected ? ShipSeletedMaterial : _defaultShipMaterial);
                break;
            case UpgradeSlotType.Speed:
                SetSailMaterial(selected ? SeletedSailMaterial : _defaultSailMaterial);
                break;
        }

        timer = 0;
    }

    /// <summary>
    /// Restores only the sails and guns; the hull keeps its current materials.
    /// </summary>
    public void ResetAllMaterials()
    {
        SetSailMaterial(_defaultSailMaterial);
        SetGunShader(DefaultGunMaterial);
    }

    /// <summary>
    /// Does nothing without ShipInfo or with a null array, as happens when highlighting the hull
    /// before SpawnShip.
    /// </summary>
    protected void SetShipShader(Material[] mat)
    {
        if (ShipInfo != null && mat != null &&
            ShipInfo.MeshRenderer.sharedMaterials != mat &&
            ShipInfo.MeshRenderer.sharedMaterials != mat)
        {
            ShipInfo.MeshRenderer.sharedMaterials = mat;
        }
    }


    /// <summary>
    /// Applies only to the sails collected during SpawnShip; a null material is ignored.
    /// </summary>
    protected void SetSailMaterial(Material mat)
    {
        if (mat != null)
        {
            foreach (Renderer sailMR in _sails)
            {
                sailMR.sharedMaterial = mat;
            }
        }
    }

    private void HubEvents_OnSailsSelected()
    {
    }

    public override void ShipStatsChanged()
    {
        base.ShipStatsChanged();

        UpdateSails();
    }

    /// <summary>
    /// If no sail matches the save stats' SailId, the decal is null and both sail materials lose
    /// their decal. Reading SeletedSailMaterial here creates it if it does not exist yet, so from
    /// then on Update pulses it as well.
    /// </summary>
    public void UpdateSails()
    {
        string sailFlag = ShipSaveStats.SailId;
        Database.Flag sailDescription = Singleton<Database>.Instance.GetSail(sailFlag);

        Texture decal = null;

        if (skinRenderer != null)
        {
            if (!string.IsNullOrEmpty(ShipSaveStats.SkinId) && ShipSaveStats.SkinId != "Default")
            {
                Database.Skin skin = Singleton<Database>.Instance.GetSkin(ShipSaveStats.SkinId);
                if (skin != null)
                {
                    skinRenderer.sharedMaterial = skin.Material;
                }
            }
            else
            {
                skinRenderer.sharedMaterial = defaultSkinMat;
            }
        }

        if (sailDescription != null)
        {
            decal = sailDescription.Texture;
        }

        if (SeletedSailMaterial != null)
        {
            SeletedSailMaterial.SetTexture("_Decal", decal);
        }

        if (_defaultSailMaterial != null)
        {
            _defaultSailMaterial.SetTexture("_Decal", decal);
        }
    }



    /// <summary>
    /// blend = (cos(2·timer)+1)/2·0.5 moves between 0 and 0.5 and repeats every π ≈ 3.14 seconds.
    /// </summary>
    protected override void Update()
    {
        timer += Time.deltaTime;
        float blend = (Mathf.Cos(timer * 2) + 1.0f) / 2 * 0.5f;

        if (_seletedGunMaterial != null)
        {
            _seletedGunMaterial.SetFloat("_blend", blend);
        }

        if (_shiptMaterial != null)
        {
            foreach (Material m in _shiptMaterial)
            {
                m.SetFloat("_blend", blend);
            }
        }

        if (_seletedSailMaterial != null)
        {
            _seletedSailMaterial.SetFloat("_blend", blend);
        }
    }

    /// <summary>
    /// The ship spawns on the first call whether or not `select` is true. On that first call
    /// SetSails runs before spawning, so it acts only if ShipInfo was already set.
    /// </summary>
    public void OnSelect(bool select, int index)
    {
        if (select)
        {
            SetSails(true);
            Singleton<Account>.Instance.CameraZoomDistance.Property = zoomDistance;
        }

        if (!spawned)
        {
            SpawnShip();
            spawned = true;
        }
    }

    public void OnDeselect()
    {
        SetSails(false);
    }


    /// <summary>
    /// Kills pending tweens first, so a call from an earlier selection cannot land after a newer
    /// one.
    /// </summary>
    public virtual void SetSails(bool value)
    {
        if (ShipInfo != null)
        {
            IsSailOpen = value;

            if (_sailTweens != null)
            {
                foreach (Tween tween in _sailTweens)
                {
                    if (tween != null)
                    {
                        tween.Kill();
                    }
                }
            }
            _sailTweens = new Tween[ShipInfo.SailAnim.Length];

            for (int i = 0; i < ShipInfo.SailAnim.Length; i++)
            {
                var anim = ShipInfo.SailAnim[i];

                if (anim != null)
                {
                    // Sail animator i gets the flag after (i+1)·0.8 s; with three animators that
                    // is 0.8, 1.6 and 2.4 s. The final true makes DOTween ignore the time scale.
                    // `anim` is a fresh local on each pass, so each callback keeps its own
                    // animator.
                    _sailTweens[i] = DOVirtual.DelayedCall((i + 1) * 0.8f, () => { anim.SetBool("LowerSails", value); }, true);
                }
            }
        }
    }

    protected override void CreateCones()
    {
    }


}
