/*
 * Drives sail damage visuals through one material copy that all of the ship's sail renderers
 * share. Setup runs at Start, on ship-initialize events and on every hit: it creates the copy
 * once, picks a damage curve, copies the sail texture, assigns the copy, and applies the decal for
 * the saved sail id. The health fraction goes through the curve into "_Dissolve", and death tweens
 * it to 1 over 7 seconds. The copy is destroyed with this component.
 */
using DG.Tweening;
using UnityEngine;
using WelbeVel;

public class SailFX : MonoBehaviour
{
    public Material DefaultDamageMat;
    public AnimationCurve DamageCurve;
    public GameObject ShipObject;
    
    public Material SailDamageMat { get; protected set; }

    protected Health _health;
    protected CharacterShip _characterShip;
    protected ShipObject _shipObject;
    protected AnimationCurve _sailsDamageCurve;

    protected virtual void Awake()
    {
        _health = GetComponent<Health>();
        _characterShip = GetComponent<CharacterShip>();
        if (_characterShip != null)
        {
            _characterShip.OnShipInitialize += OnShipInitialize;
            _characterShip.OnShipStatsChanged += OnShipStatsChanged;
        }
        if(_health != null)
        {
            _health.OnHit += OnHealthChange;
            _health.OnDeath += OnDeath;            
        }
        
        // Reset before any copy is made, so copies taken from DefaultDamageMat start undissolved.
        DefaultDamageMat.SetFloat("_Dissolve", 0);
    }

    protected virtual void Start()
    {        
        OnShipInitialize();
    }

    protected virtual void OnDestroy()
    {
        if (_health != null)
        {
            _health.OnHit -= OnHealthChange;
        }

        if(SailDamageMat != null)
        {
            Destroy(SailDamageMat);
        }
    }

    protected virtual void OnShipInitialize()
    {
        Renderer[] sailsRenderers = null;
        ShipInfo shipInfo = this.ShipObject.GetComponentInChildren<ShipInfo>();

        if (SailDamageMat == null)
        {
            if (shipInfo != null)
            {
                // The ship's own sail material is preferred as the copy's source when ShipInfo
                // provides one.
                SailDamageMat = shipInfo.DefaultSailsMaterial != null ? new Material(shipInfo.DefaultSailsMaterial)
                                                                      : new Material(DefaultDamageMat);    // Deep copy
            }
            else
            {
                SailDamageMat = new Material(DefaultDamageMat);                            // Deep copy
            }
        }

        ShipObject shipObject = this.ShipObject.GetComponentInChildren<ShipObject>();
        if (shipObject != null)
        {
            // Curve priority: ShipData's curve, then EnemyData's, then this component's
            // DamageCurve.
            if (shipObject.ShipData != null)
            {
                _sailsDamageCurve = shipObject.ShipData.SailsDamageCurve;
            }
            else if (shipObject.EnemyData)
            {
                _sailsDamageCurve = shipObject.EnemyData.SailsDamageCurve;
            }
            else
            {
                _sailsDamageCurve = DamageCurve;
            }

            if (_health != null)
            {
                // For example, health 0.5 mapped by the curve to 1.2 is clamped to full dissolve
                // 1.
                SailDamageMat.SetFloat("_Dissolve", Mathf.Clamp01(_sailsDamageCurve.Evaluate(_health.CurrentHealth01)));
            }
        }

        if (shipInfo != null)
        {
            sailsRenderers = shipInfo.MeshSails;
        }
        else
        {
            sailsRenderers = this.ShipObject.GetComponentsInChildren<Renderer>();
        }
        
        if (sailsRenderers != null)
        {
            foreach (Renderer renderer in sailsRenderers)
            {
                // With ShipInfo every listed sail mesh is used; otherwise only renderers tagged
                // "Sail" get the shared material. With several renderers, the last one's texture
                // stays on it.
                if (shipInfo != null || renderer.CompareTag("Sail"))
                {
                    if (renderer.sharedMaterial != null)
                    {
                        // Reading renderer.sharedMaterial creates no instance; the sail's texture is
                        // copied onto the shared damage material.
                        SailDamageMat.SetTexture("_MainTex", renderer.sharedMaterial.GetTexture("_MainTex"));
                    }
                    renderer.sharedMaterial = SailDamageMat;
                }
            }
        }

        OnShipStatsChanged();
    }

    public virtual void OnShipStatsChanged()
    {
        if (SailDamageMat == null)
        {
            SailDamageMat = new Material(DefaultDamageMat);
        }
        string sailsId = string.Empty;
        if (_characterShip != null && _characterShip.ShipSaveStats != null)
        {
            sailsId = _characterShip.ShipSaveStats.SailId;
        }

        // An empty sail id leaves the current decal in place; an unknown id clears it.
        if (string.IsNullOrEmpty(sailsId) == false)
        {
            Database.Flag decal = Singleton<Database>.Instance.GetSail(sailsId);

            if (decal != null)
            {
                SailDamageMat.SetTexture("_Decal", decal.Texture);
            }
            else
            {
                SailDamageMat.SetTexture("_Decal", null);
            }
        }
    }

    protected virtual void OnHealthChange()
    {
        OnShipInitialize();

        // Dissolve only follows health while alive, so a hit after death cannot undo the death
        // tween.
        if (_health != null && SailDamageMat != null && _health.IsAlive())
        {
            SailDamageMat.SetFloat("_Dissolve", Mathf.Clamp01(_sailsDamageCurve.Evaluate(_health.CurrentHealth01)));
        }
    }

    protected virtual void OnDeath()
    {
        if (SailDamageMat != null)
        {
            SailDamageMat.DOFloat(1f, "_Dissolve", 7f);
        }
    }
}
