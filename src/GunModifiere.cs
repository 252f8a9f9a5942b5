/*
 * StatsModifiere asset, created from the Hub menu, that adds two Gun references: GunMesh and
 * BelowDeckGunMesh.
 */
using UnityEngine;
using WelbeVel.Hub;

[CreateAssetMenu( fileName = "GunModifiere", menuName = "Warships/Hub/GunModifiere", order = 1 )]
[System.Serializable]
public class GunModifiere : StatsModifiere {

  [Header( "Guns Modifiere" )]
  public Gun GunMesh;
  public Gun BelowDeckGunMesh;
}
