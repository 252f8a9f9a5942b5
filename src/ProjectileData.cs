/*
 * Designer asset for one kind of projectile. It holds its name, description and localization term,
 * its type, the shell and hit-effect prefabs with their hidden path strings, and hub shop data: a
 * price kept between 0 and 1 in the inspector, an icon and a required shop level. GetLocalizedName
 * resolves the term through I2 Localization on each call.
 */
using UnityEngine;
using I2.Loc;

[System.Serializable]
[CreateAssetMenu(fileName = "ProjectileDataObject", menuName = "Warships/ProjectileData", order = 1)]
public class ProjectileData : ScriptableObject
{
    public string Name;
    [TextArea]
    public string Description;
    [TermsPopup]
    public string LocalizedName;
    [Header("Projectile data")]
    public ProjectileType Type;
    public bool IsUnlimitedAmmo;
    public GameObject Shell;
    public GameObject HitEffect;
    [HideInInspector]
    public string Path = string.Empty;
    [HideInInspector]
    public string HitEffectPath = string.Empty;

    [Range(0, 1), Header("Hub")]
    public float Price;
    public Sprite AmmoIcon;
    public int ShopLvlRequired;

    public string GetLocalizedName() { return ScriptLocalization.Get(LocalizedName); }
}
