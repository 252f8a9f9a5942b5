/*
 * Named ground structures: bunkers, a box pile, radio towers and a submarine hangar.
 */
using UnityEngine;

public enum GroundType
{
    Bunker_A,
    Bunker_B,
    Bunker_C,
    PileBox_A,
    RadioTower_A,
    RadioTower_B,
    SubmarineHangar
}
