/*
 * Mission definition asset holding title, subtitle and description text with localisation IDs,
 * money and gold rewards for three difficulty tiers, and per-difficulty enemy stat modifiers.
 * GetReward and HasDifficulty map a tier number of 0, 1 or anything else to easy, medium or hard.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu( fileName = "Mission", menuName = "Warships/Missions", order = 1 )]
[System.Serializable]
public class MissionDataObject : ScriptableObject {
  [Header( "Mission Info" )]
  public string Title;
  public string SubTitle;
  [TextArea]public string Description;

  [Header( "Rewards" )]
  public int EasyMoneyReward;
  public int EasyGoldReward;

  public int MediumMoneyReward;
  public int MediumGoldReward;

  public int HardMoneyReward;
  public int HardGoldReward;

  [Header( "Localisation" )]
  public string TitleLocalisationID;
  public string DescriptionLocalisationID;

  [Header( "Difficulty" )]
  public List<Difficulty> DifficultyModifiers = new List<Difficulty>( 3 );

  [System.Serializable]
  public class Difficulty {
    public DifficultyType Type;
    [Tooltip( "This is per tier of difficulty and will used to multiply the damage/health of enemies" )]
    public float BaseDifficultyModifier;
    [Tooltip( "The index of the ship that will receive a x1.0 enemy stats modifier" )]
    public int TargetShip;
    [Tooltip( "The amount added to the modifier per index difference lower than 0 with the target ship" )]
    public float IncreasePerLowerShip;
    [Tooltip( "The amount added to the modifier per index difference higher than 0 with the target ship" )]
    public float IncreasePerHigherShip;
  }

  /// <summary>
  /// Tier 0 is easy and 1 is medium; every other value, including 2, negatives and larger numbers,
  /// reads the hard rewards. soft receives the money reward and hard the gold reward.
  /// </summary>
  public void GetReward( int difficulty, out int soft, out int hard ) {
    if( difficulty == 0 ) {
      soft = EasyMoneyReward;
      hard = EasyGoldReward;
    } else if( difficulty == 1 ) {
      soft = MediumMoneyReward;
      hard = MediumGoldReward;
    } else {
      soft = HardMoneyReward;
      hard = HardGoldReward;
    }
  }

  /// <summary>
  /// A tier counts as present only when both of its rewards are zero or above: medium with 100
  /// money and -1 gold gives false. The tier mapping is the same as in GetReward.
  /// </summary>
  public bool HasDifficulty( int difficulty ) {
    if( difficulty == 0 ) {
      return ( EasyMoneyReward >= 0 && EasyGoldReward >= 0 );
    } else if( difficulty == 1 ) {
      return ( MediumMoneyReward >= 0 && MediumGoldReward >= 0 );
    } else {
      return ( HardMoneyReward >= 0 && HardGoldReward >= 0 );
    }
  }
}
