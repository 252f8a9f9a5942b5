/*
 * Defines two Projectile variants. HomingProjectile flies two straight tweened legs, then steers
 * toward a target obtained through EventManager or found among Enemy objects, accelerating to
 * twice its starting speed; its SelfDestruct resets that state. PathShell ends itself once it
 * comes close to EndPostion and loses part of its damage on collisions that happen late in its
 * flight.
 */
using UnityEngine;
using UnityEngine.AI;
using System;
using System.Linq;
using DG.Tweening;

public class HomingProjectile : Projectile
{
    public Rigidbody Rigidbody {
        get;
        protected set;
    }

    private Tween tween;
    public Ease EaseType;
    public float Speed;
    public float Acceleration;
	public float RotationSpeed;

	private Transform target;
	private Health targetHealth;
	private float startSpeed;
	private Quaternion targetRotation;
    /// <summary>
    /// Becomes true only after both tween legs finish; steering in Update waits for it.
    /// </summary>
    private bool airComplete;

    protected override void Awake()
    {
        base.Awake();
        Rigidbody = GetComponent<Rigidbody>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        startSpeed = Speed;
    }

	public override void SetProjectile(Transform start, Vector3 target, Vector3 inertia, float dam, ProjectileType type, System.Action<Vector3> onHitCallback = null, Vector3 customStart = default(Vector3))
	{
		base.SetProjectile (start, target, inertia, dam, type, onHitCallback);
		// The first leg rises diagonally 24 units along world right and up over 1 second;
		// WaterComplete then chains a 100-unit leg over 1.2 seconds.
		Vector3 end = start.position + (Vector3.right + Vector3.up) * 24f;
        tween = transform.DOMove(end, 1).SetEase(Ease.Linear).OnComplete(WaterComplete);
		transform.LookAt (end);
		// The target may arrive through this callback; AirComplete asks again if none has been set
		// by the time both legs end.
		EventManager.RequestTarget (SetTarget);
        airComplete = false;
	}

    private void WaterComplete()
    {
        tween = transform.DOMove(transform.position + (Vector3.right + Vector3.up) * 100, 1.2f).SetEase(Ease.Linear).OnComplete(AirComplete);
	}

    private void AirComplete()
    {
        if (target == null)
        {
            EventManager.RequestTarget(SetTarget);

            if (target == null)
            {
                FindTarget();
            }
        }
        airComplete = true;
	}

    void FixedUpdate()
    {
        if (target != null)
        {
            // Once any target exists, velocity follows the current facing on every physics step,
            // while Update turns that facing.
            Rigidbody.velocity = transform.forward * Speed;
        }
    }

    void Update ()
	{
		if (target != null && airComplete)
        {
			if (targetHealth != null && !targetHealth.IsAlive())
            {
				FindTarget();
			}

            // Speed moves toward double its starting value at 10 units per second: from 20 it
            // reaches 40 after 2 seconds.
            if (startSpeed * 2 != Speed)
                Speed = Mathf.MoveTowards(Speed, startSpeed * 2, Time.deltaTime * 10);

            Vector3 direction = target.position - transform.position;
            targetRotation = Quaternion.LookRotation(direction);

            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * RotationSpeed);

        }
	}

	private void FindTarget ()
	{
		if (target != null) {
			Enemy[] enemies = GameObject.FindObjectsOfType<Enemy> ();

			// Takes the first Enemy that isn't the current target; if none remain, the shell
			// destroys itself.
			Enemy potentialTarget = enemies.Where (e => e.transform != target).FirstOrDefault ();
			if (potentialTarget != null) {
				SetTarget (potentialTarget.transform);
			}
			else
			{
				SelfDestruct();
			}
		} else {
			// With no Enemy in the scene the shell destroys itself.
			Enemy enemy = GameObject.FindObjectOfType<Enemy> ();
			if (enemy != null) {
				SetTarget (enemy.transform);
			} else {
				SelfDestruct();
			}
		}
	}

	private void SetTarget(Transform t)
	{
		target = t;
        if (target != null) {
            targetHealth = target.GetComponent<Health>();

            Vector3 direction = t.position - transform.position;
            targetRotation = Quaternion.LookRotation(direction);
        }
	}

    protected override void SelfDestruct()
    {
        target = null;
        Rigidbody.velocity = Vector3.zero;
        Rigidbody.angularVelocity = Vector3.zero;
        targetRotation = Quaternion.identity;
        // Restoring Speed before the base call means a later OnEnable captures the unramped value
        // again.
        Speed = startSpeed;
        tween.Kill();
        base.SelfDestruct();
    }
}

public class PathShell : Projectile
{
    private Vector3 startpos;
    private float startTime;
    private float startRotationInertia;
    [HideInInspector]
    public Vector3 EndPostion;

    protected override void Awake()
    {
        base.Awake();
    }

    public void Update()
    {
        DestroyDistance();
    }

    public override void SetProjectile(Transform start, Vector3 target, Vector3 inertia, float dam, ProjectileType type, System.Action<Vector3> onHitCallback = null, Vector3 customStart = default(Vector3))
    {
        base.SetProjectile(start, target, inertia, dam, type, onHitCallback);

        // A customStart equal to the zero vector counts as absent, so the launch transform's
        // position is used instead.
        startpos = customStart != default(Vector3) ? customStart : start.position;
        startTime = Time.time;

        startRotationInertia = 20f;
    }

    public void DestroyDistance()
    {
        float dis = Vector3.SqrMagnitude(transform.position - EndPostion);
        // 35 is a squared distance, so the shell completes within about 5.9 units of EndPostion.
        if (dis < 35)
            Complete();
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        const float minTime = 0.015f;
        const float maxTime = 0.02f;

        float time = Time.time - startTime;
        // Damage loss grows between 0.015 and 0.02 s after firing: at 0.0175 s the ratio is 0.5,
        // cutting damage by 25%; from 0.02 s on damage is halved, and earlier hits keep full
        // damage.
        time = Mathf.Max(time - minTime, 0.0f);

        damage -= damage * (Mathf.Clamp01(time / (maxTime - minTime)) * 0.5f);
        if (FiredByPlayer)
        {
            EventManager.EnemyHit(collision.transform);
        }
        base.OnCollisionEnter(collision);

    }
        private void Complete()
    {
        SelfDestruct();
    }
} 
