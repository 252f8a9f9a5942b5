/*
 * Serializable pickup kinds: repairs, boosts, currency and special weapons.
 */
using System;
using UnityEngine;

[Serializable]
public enum PickupType
{
    Repair,
    DamageIncrease,
    Speed,
    Gold,
    Cash,
    Torpedo,
    Missile,
    Airstrike
}
