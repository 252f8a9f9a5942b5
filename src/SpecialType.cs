/*
 * Serializable special abilities: repair, torpedo, missile or airstrike.
 */
using System;

[Serializable]
public enum SpecialType
{
    Repair,
    Torpedo,
    Missile,
    Airstrike
}
