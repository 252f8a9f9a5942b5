/*
 * Asset type, created from the Warships menu, that adds an enemy's destruction reward, damage,
 * fire rate, range, health, speed and crew to ShipDataObject.
 */
using UnityEngine;
using WelbeVel.Easing;

[CreateAssetMenu( fileName = "EnemyShipData", menuName = "Warships/EnemyShipData", order = 1 )]
[System.Serializable]
public class EnemyShipData : ShipDataObject {
  [Header( "Enemy Info" )]
  public int DestructionReward = 0;
  [Header( "Damage" )]
  public float Damage;
  public float FireRate;
  public float Range;

  [Header( "Stats" )]
  public float Health;
  public float Speed;
  public float Crew;
}
