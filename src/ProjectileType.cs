/*
 * Serializable projectile kinds, with None first, then five ammunition types.
 */
using System;
using UnityEngine;

[Serializable]
public enum ProjectileType
{
    None,
    Cannonball,
    Fireball,
    Chain,
    Scatter,
    MortarBall
}
