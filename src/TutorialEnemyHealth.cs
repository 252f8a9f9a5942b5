using UnityEngine;

/// <summary>
/// Enemy health whose damage goes straight to the base class unchanged.
/// </summary>
public class TutorialEnemyHealth : EnemyHealth
{
    public override void TakeDamage(float amount, ProjectileType type)
    {
        base.TakeDamage(amount, type);
    }
}
