/*
 * Treats amount as the new absolute health rather than subtracting it, and ignores type.
 */
using UnityEngine;

public class NetworkHealth : Health
{
    public override void TakeDamage(float amount, ProjectileType type)
    {
        currentHealth = amount;

        HitCallback();
    }
}
