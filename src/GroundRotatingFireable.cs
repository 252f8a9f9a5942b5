/*
 * Aims and fires a ground turret at the player. FireCommand caches the player's Ship, taken from
 * EventManager or the OnRegisterPlayer event. OnFireCommand turns every GunRotating toward the
 * target and then calls Attack. Attack starts a delayed coroutine for each gun that is off
 * cooldown, inside its yaw window and has line of sight. After a random delay the coroutine spawns
 * one projectile per fire position. OnMyGunUpdated must run first, because it sets the projectile,
 * the shell and barrelAmount, which the firing code depends on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.Utility;

public class GroundRotatingFireable : Fireable {

    public List<GunRotating> RotatingGuns = new List<GunRotating>();

    /// <summary>
    /// Shifts the layer index into a single-bit mask for EnemyFire.
    /// </summary>
    protected LayerMask fireLayer { get { return 1 << LayerMask.NameToLayer("EnemyFire"); } }

    //use player position, if this is zero -> player transform position
    //a short moment before firing the position is projected based on bullet speed (might need adjusting for perfect timing)
    protected Vector3 projectedPosition = Vector3.zero;
    /// <summary>
    /// Starting at -10 makes projectTime + 1 smaller than any non-negative Time.time, so the first
    /// call on a non-Normal difficulty recomputes the position.
    /// </summary>
    protected float projectTime = -10f;
    protected DifficultyType difficulty;
    protected Ship player;

    private void OnEnable() {
        EventManager.OnRegisterPlayer += EventManager_OnRegisterPlayer;
    }

    private void OnDisable() {
        EventManager.OnRegisterPlayer -= EventManager_OnRegisterPlayer;
    }

    public override void FireCommand() {
        if (player == null) {
            Transform player = EventManager.RequestPlayer();
            if (player != null) {
                this.player = player.GetComponent<Ship>();
            }
        }

        if (player == null) {
            return;
        }
        
        // GetProjectedPosition is called here for its side effect: it refreshes the
        // projectedPosition field, which the next line reads. Targets that are not tagged "Player"
        // leave the field unchanged.
        Vector3 projectedPosition = player.CompareTag("Player") ? GetProjectedPosition(difficulty) : player.transform.position;
        OnFireCommand((this.projectedPosition != Vector3.zero) ? this.projectedPosition : player.transform.position, null, false);
    }


    //projects player position forward in time
    private Vector3 GetProjectedPosition(DifficultyType type) {
        // Recomputes at most once per second; on Normal the field keeps its initial zero.
        if (type == DifficultyType.Normal || projectTime + 1f > Time.time) { return projectedPosition; }

        if (player == null) {
            Transform player = EventManager.RequestPlayer();
            if (player != null) {
                this.player = player.GetComponent<Ship>();
            }
        }

        if (player == null) {
            return projectedPosition;
        }

        Vector3 forward = player.transform.forward;
        float playerSpeed = player.CurrentSpeed;

        float distance = Vector3.Distance(player.transform.position, transform.position);
        // The lead time is the distance divided by a fixed 350. For example, a player 700 units
        // away gives a time of 2. At a speed of 20, the aim point then moves 20 × 2 × 1.5 = 60
        // units along the player's forward.
        float time = distance / 350f;

        projectedPosition = player.transform.position + playerSpeed * time * 1.5f * forward;

        // On Hard, the aim point also shifts by a random amount between -time and +time along the
        // player's forward.
        if(type == DifficultyType.Hard) {
            projectedPosition += player.transform.forward * Random.Range(-time, time);
        }

        projectTime = Time.time;
        return projectedPosition;
    }


    //When we are allowed to fire, return true
    protected virtual bool CanAttack(GunRotating gun) {
        // A successful check stamps lastAttackTime, so calling this starts the gun's cooldown. It
        // needs player to be set; FireCommand returns early when it is not.
        if (gun.CanAttack(fireRate) && CanSeeTarget(player.transform.root, gun)) {
            gun.lastAttackTime = Time.time;
            return true;
        }
        
        return false;
    }


    protected virtual bool CanSeeTarget(Transform target, GunRotating gun) {
        RaycastHit hit = new RaycastHit();

        for (int i = 0; i < gun.FirePositions.Length; i++) {
            Debug.DrawRay(gun.FirePositions[i].position, gun.FirePositions[i].forward * 300f, Color.magenta);
            // Casts a 300-unit ray from each fire position along its forward. Only the first thing
            // hit counts, so any obstacle in front of the player blocks the shot. Comparing roots
            // matches any collider in the target's hierarchy.
            if (Physics.Raycast(gun.FirePositions[i].position, gun.FirePositions[i].forward, out hit, 300f)) {
                if(hit.transform.root == target) {
                    return true;
                }
            }
        }

        return false;
    }

    protected virtual void Attack(Vector3 targetPosition, Transform target = null, bool noSpread = false) {
        bool plShoot = false;
        //damage per shot
        float dam = (damage + damageIncrease) / barrelAmount;

        for (int i = 0; i < RotatingGuns.Count; i++) {
            if (!CanAttack(RotatingGuns[i])) { continue; }

            // The coroutine keeps only the gun's index and reads RotatingGuns[gunIndex] again
            // after its delay of up to 1 s. The list must not shrink in that time.
            StartCoroutine(RandomAttackDelay(i, dam, targetPosition, target, noSpread));
            plShoot = true;
        }

        if (plShoot) {
            // OnGunFired fires once per command, as soon as any gun is scheduled. This happens
            // before the delayed projectiles spawn.
            OnGunFired();
        }
    }

    protected IEnumerator RandomAttackDelay(int gunIndex, float dam, Vector3 targetPosition, Transform target, bool noSpread) {
        yield return new WaitForSeconds(Random.Range(0f, 1f));
        
        for (int fp = 0; fp < RotatingGuns[gunIndex].FirePositions.Length; fp++) {
            Projectile instance = SpawnProjectile().GetComponent<Projectile>();
            instance.transform.position = RotatingGuns[gunIndex].FirePositions[fp].position;
            
            var noise = noSpread ? Vector3.zero : Random.insideUnitSphere * 10f + Vector3.up * 10f;

            // After the delay, each shell heads for the player's current position plus _up, not
            // for targetPosition. That direction is combined through ClampDirection with the
            // barrel's forward.
            instance.SetProjectile(RotatingGuns[gunIndex].FirePositions[fp], RotatingGuns[gunIndex].FirePositions[fp].position + ClampDirection(RotatingGuns[gunIndex].FirePositions[fp].forward, (player.transform.position+_up - RotatingGuns[gunIndex].FirePositions[fp].position).normalized), Vector3.zero, dam, ProjectileType, OnHitEnemy);
        }

        RotatingGuns[gunIndex].Fire();

    }

    protected void OnFireCommand(Vector3 targetPosition, Transform target = null, bool noSpread = false) {
        if (ProjectileType == ProjectileType.None) { return; }

        float angleY = Quaternion.LookRotation(targetPosition - transform.position).eulerAngles.y;
        // Sign is +1 when the turret is above the target. When the target is above, the look
        // vector is reversed and the pitch is negated. For example, a 20° climb becomes -20
        // instead of 340, so angleX stays a signed pitch.
        float sign = Mathf.Sign(transform.position.y - targetPosition.y);
        float angleX = Quaternion.LookRotation(sign * (targetPosition - transform.position), transform.forward).eulerAngles.x * sign;

        for (int i = 0; i < RotatingGuns.Count; i++) {
            RotatingGuns[i].Rotate(angleY, angleX);
        }

        Attack(targetPosition, target, noSpread);
    }

    private void EventManager_OnRegisterPlayer(Transform item) { player = item.GetComponent<Ship>(); }

    public override void OnMyGunUpdated() {
        //Allocate infomartion
        if (ProjectileType == ProjectileType.None) {
            return;
        }

        // If the Database has no projectile for this type, the method returns early, and shell and
        // barrelAmount keep their previous values.
        projectile = Singleton<Database>.Instance.GetProjectile(ProjectileType);

        if (projectile == null) { return; }

        shell = projectile.Shell;

        // barrelAmount counts every fire position across all guns. It equals the number of shells
        // in a volley when every gun fires.
        barrelAmount = 0;
        for (int i = 0; i < RotatingGuns.Count; i++) {
            for (int j = 0; j < RotatingGuns[i].FirePositions.Length; j++) {
                barrelAmount++;
            }
        }
    }

    protected override GameObject SpawnProjectile() {
        GameObject go = EventManager.RequestSpawnProjectile(shell);

        SetLayer(go);

        return go;
    }

    protected override void SetLayer(GameObject go) {
        UtilityFunctions.SetLayerRecursively(go, LayerMask.NameToLayer("EnemyFire"));
    }
}
