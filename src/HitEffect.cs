/*
 * A Projectile whose setup and collision overrides are empty and call neither base version, so it
 * neither launches nor reacts to hits.
 */
using UnityEngine;

public class HitEffect : Projectile
{
    public override void SetProjectile(Transform start, Vector3 target, Vector3 inertia, float dam, ProjectileType type, System.Action<Vector3> callback = null, Vector3 customStart = default(Vector3))
    {
        //no implentation
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        //no implentation
    }
}
