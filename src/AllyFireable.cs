using UnityEngine;
using WelbeVel.Utility;

/// <summary>
/// The guns of an allied ship (StoryAlly): the twin of EnemyFireable, aiming at the enemy the ally
/// picked and firing on the player's side, so its shells hit enemies and spare the player.
/// </summary>
public class AllyFireable : Fireable
{
    public BehaviorEventListener BehaviorAgent;

    private void OnEnable()
    {
        if (!BehaviorAgent)
            BehaviorAgent = GetComponentInChildren<BehaviorEventListener>();

        if (BehaviorAgent != null)
            BehaviorAgent.OnShipAttack += FireCommand;
    }

    private void OnDisable()
    {
        if (BehaviorAgent != null)
            BehaviorAgent.OnShipAttack -= FireCommand;
    }

    /// <summary>
    /// Null clears the target: the volley then goes out along the slot's side.
    /// </summary>
    public void SetTarget(Transform target)
    {
        curTarget = target;
    }

    protected virtual void FireCommand(Transform target)
    {
        if (target != null)
            curTarget = target;
        OnFireCommand(false);
    }

    protected override GameObject SpawnProjectile()
    {
        GameObject projectile = EventManager.RequestSpawnProjectile(shell);
        SetLayer(projectile);
        return projectile;
    }

    protected override void SetLayer(GameObject go)
    {
        UtilityFunctions.SetLayerRecursively(go, LayerMask.NameToLayer("PlayerFire"));
    }
}
