/*
 * Straight-flying shell. SetProjectile points it at the target and starts a DOTween that eases
 * speed from CompleteSpeed down to half over 5 seconds. FixedUpdate sets the velocity to forward
 * times speed plus the inherited inertia. Once the shell is more than about 22.4 units (the square
 * root of 500) from its start, it also pitches slowly. On collision the damage is cut according to
 * flight time before the base class handles the hit.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class StraightShell : Projectile
{
    private Rigidbody rbody;
    private Tween tween;
    private float speed;
    private Vector3 startpos;
    private float startTime;
    private float startRotationInertia;

    public float CompleteSpeed = 25f;
    public Ease EaseType;

    protected override void Awake()
    {
        base.Awake();
        speed = CompleteSpeed;
        rbody = base.GetComponent<Rigidbody>();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        rbody.velocity = zero;
        rbody.angularVelocity = zero;
        speed = CompleteSpeed;
    }

    public override void SetProjectile(Transform start, Vector3 target, Vector3 inertia, float dam, ProjectileType type, Action<Vector3> onHitCallback = null, Vector3 customStart = default(Vector3))
    {
        base.SetProjectile(start, target, inertia, dam, type, onHitCallback);
        // A customStart equal to Vector3.zero counts as not given, so a real custom start at the
        // world origin falls back to start.position.
        startpos = customStart == default(Vector3) ? start.position : customStart;
        if (tween != null)
        {
            // Any tween left from a previous use of this pooled shell is killed first, so that two
            // tweens never write speed at once.
            tween.Kill();
        }
        _transform.LookAt(target);
        // Tweens speed from its current value, which OnEnable reset to CompleteSpeed, down to
        // CompleteSpeed / 2 over 5 seconds.
        tween = DOTween.To(() => speed, (x) => speed = x, CompleteSpeed / 2f, 5f);
        startTime = Time.time;
        startRotationInertia = 20f;
    }

    private void Update()
    {
    }

    private void FixedUpdate()
    {
        rbody.velocity = (_transform.forward * speed) + inertia;
        Vector3 a = startpos - _transform.position;
        float sqrMag = a.sqrMagnitude;
        if (sqrMag > 500f)
        {
            // Turns about the local x axis at 2.5 degrees per second, once the squared distance
            // from startpos exceeds 500.
            base.transform.Rotate(right * Time.deltaTime * 2.5f);
        }
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        float MinTime = 0.015f;
        float MaxTime = 0.02f;
        float num = Time.time - startTime;
        num = Mathf.Max(num - MinTime, 0f);
        // For example, 0.0175 s after firing gives num 0.0025 and t 0.5, so damage drops by 25%.
        // From 0.02 s on, t is 1 and damage is halved. Before 0.015 s there is no cut. The field
        // is reduced in place and is set again by the next SetProjectile.
        float t = Mathf.Clamp01(num / (MaxTime - MinTime));
        this.damage -= this.damage * (t * 0.5f);
        if (FiredByPlayer)
        {
            EventManager.EnemyHit(collision.transform);
        }
        base.OnCollisionEnter(collision);
    }

    private void Complete()
    {
        tween.Kill();
        SelfDestruct();
    }
}
