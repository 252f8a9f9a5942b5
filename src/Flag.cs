/*
 * Picks the texture for a flag material from the ship that owns this object. Awake finds the
 * CharacterShip, and OnEnable then hooks SetFlag to that ship's OnShipStatsChanged event, so a
 * stats change repaints the flag. Start paints it once more. Enemy ships get a flag chosen by
 * their faction. Other ships use the FlagId from their saved stats. Both paths look the texture up
 * by name in the Database singleton and then assign the shared material to the renderer.
 */
using UnityEngine;
using WelbeVel;

public class Flag : MonoBehaviour {

    public Renderer rend;
    protected CharacterShip characterShip;
    public Material mat;
    public Texture Default;
    private Texture newFlag;
    private FactionFlagName factionFlag;

    protected virtual void Awake() {
        rend = GetComponent<SkinnedMeshRenderer>();
        
        // The search order is the root object first, then the nearest parent, then this object
        // itself. Each later search runs only when the ones before it returned null.
        characterShip = transform.root.GetComponent<CharacterShip>();
        if (characterShip == null) {
            characterShip = GetComponentInParent<CharacterShip>();
        }
        if (characterShip == null) {
            characterShip = GetComponent<CharacterShip>();
        }

    }
    
    protected virtual void Start() {
        SetFlag();
    }
    
    /// <summary>
    /// Awake has already run at this point, so characterShip is resolved. Disabling and re-enabling
    /// the object resubscribes the handler and repaints the flag.
    /// </summary>
    protected void OnEnable() {
        if (characterShip != null) {
            characterShip.OnShipStatsChanged += SetFlag;
            SetFlag();
        }
    }
    
    protected virtual void OnDisable() {
        if (characterShip != null) {
            characterShip.OnShipStatsChanged -= SetFlag;
        }
    }
    
    /// <summary>
    /// SetEnemyFlag casts a FactionType straight to this enum, so the order here must match
    /// FactionType's numbering. The enum names double as Database flag keys; for example, value 2
    /// becomes Spain, which is looked up as "Spain".
    /// </summary>
    private enum FactionFlagName {
        None,
        Pirate,
        Spain,
        Portugal,
        Netherlands,
        UnitedKingdom,
        France,
        COUNT
    }
    
    public virtual void SetFlag() {
        // Enemies ignore any saved FlagId and are painted by faction alone.
        if (characterShip != null && (characterShip is Enemy)) {
            SetEnemyFlag(characterShip.Faction);
            return;
        }
        if (characterShip != null) {
            string flagName = characterShip.ShipSaveStats.FlagId;
            // "Default" or an empty id uses the Default texture. An id that GetFlag does not find
            // leaves the material's current texture unchanged.
            if (flagName == "Default" || string.IsNullOrEmpty(flagName)) {
                mat.mainTexture = Default;
            } else {
                Database.Flag newFlag = Singleton<Database>.Instance.GetFlag(flagName);
                if (newFlag != null) {
                    mat.mainTexture = newFlag.Texture;
                }
            }
            rend.material = mat;
        }
    }
    
    public virtual void SetEnemyFlag(FactionType faction) {
        int index = (int)faction;
        factionFlag = (FactionFlagName)index;
        string flagName = factionFlag.ToString();

        if (flagName == "Default" || string.IsNullOrEmpty(flagName)) {
            mat.mainTexture = Default;
        } else {
            Database.Flag newFlag = Singleton<Database>.Instance.GetFlag(flagName);
            if (newFlag != null) {
                mat.mainTexture = newFlag.Texture;
                this.newFlag = newFlag.Texture;
            }
        }
        rend.material = mat;
        // The texture written here comes from the newFlag field. If this call's lookup failed, the
        // field still holds the texture from the last successful lookup, or null if there has been
        // none.
        rend.material.mainTexture = this.newFlag;

    }
}
