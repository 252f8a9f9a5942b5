/*
 * Base projectile, taken from and returned to a pool through EventManager. OnEnable starts a
 * self-destruct timer and caches the transform, and SetProjectile then sets the damage, the owner
 * ship and the optional hit callback. On collision it looks for a Health component on the hit
 * object, then on its root, then on its parents. Damage is applied only outside network games. The
 * projectile plays hit or destroy effects, then despawns. PlayFX and SelfDestruct use the
 * transform cached in OnEnable, so they need OnEnable to have run first.
 */
using DaldeRio;
using DaldeRio.Networking;
using System;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    private ProjectileType type;
    protected float damage;
    public float selfDestructTime = 10f;
    protected Action<Vector3> onHitEnemyCallback;
    public GameObject HitFX;
    public GameObject DestroyFX;
    public AudioClip HitClip;
    public AudioClip DestroyClip;
    public Transform shipOrigin;
    public bool FiredByPlayer;
    protected Transform _transform;
    protected Vector3 inertia = Vector3.zero;
    protected Vector3 right;
    protected Vector3 zero;

    private GameObject _firedByGameObject;

    protected virtual void Awake()
    {
	
	 }

    protected virtual void OnEnable()
    {
        // The timer is scheduled again on each enable, so a pooled projectile gets a fresh
        // lifetime each time it is reused. SelfDestruct cancels it.
        base.Invoke("SelfDestruct", selfDestructTime);
        right = Vector3.right;
        zero = Vector3.zero;
        // Cached here for PlayFX, SelfDestruct and subclasses.
        _transform = base.transform;
    }

    public virtual void SetProjectile(Transform start, Vector3 target, Vector3 inertia, float dam, ProjectileType type, Action<Vector3> callback = null, Vector3 customStart = default(Vector3))
    {
        this.damage = dam;
        this.inertia = inertia;
        this.type = type;
        // The owner is the top-level object of the firing hierarchy, not the muzzle transform that
        // was passed in.
        this.shipOrigin = start.root;
        onHitEnemyCallback = callback;
        _firedByGameObject = shipOrigin.gameObject;
        // FiredByPlayer is reset on every call, so a pooled shell reused by a non-player ship
        // does not keep the earlier value.
        FiredByPlayer = false;
        if (_firedByGameObject.tag == "Player")
        {
            FiredByPlayer = true;
        }
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        // A hit on the firing ship's root object is ignored, and the projectile keeps flying
        // because SelfDestruct is not called.
        if (collision.gameObject.GetInstanceID() == _firedByGameObject.GetInstanceID())
        {
            return;
        }
        // The Health search widens step by step: first the hit object itself, then its root, then
        // its nearest parent that has one.
        Health o = collision.gameObject.GetComponent<Health>();
        if (o == null)
        {
           o = (collision.transform.root).GetComponent<Health>();
        }
        
        if (o == null)
        {
            o = collision.transform.GetComponentInParent<Health>();
        }
        if (o != null)
        {
            // In a network game no damage is applied here, but the hit effects and sound still
            // play.
            if (!NetworkGameHandler.IsNetworkGame())
            {
                HealthDoDamage(collision, o);
            }
            if (HitFX != null)
            {
                PlayFX(HitFX);
            }
            if (HitClip != null)
            {
                GameSounds.Instance.PlayHitFX(HitClip);
            }
        }
        else
        {
            if (DestroyFX != null)
            {
                PlayFX(DestroyFX);
            }
            if (DestroyClip != null)
            {
                GameSounds.Instance.PlayDestroyFX(DestroyClip);
            }
        }
        // Every collision that gets past the owner check despawns the projectile, whether or not
        // it found a Health.
        SelfDestruct();
    }

    private void HealthDoDamage(Collision collision, Health health)
    {
        health.TakeDamage(damage, type);
        health.lastAttacker = shipOrigin;
        if (onHitEnemyCallback != null)
        {
            // The callback runs only after damage has been applied, and it receives the first
            // contact point.
            onHitEnemyCallback(collision.contacts[0].point);
        }
    }

    protected virtual void PlayFX(GameObject fx)
    {
        GameObject fxRoot = EventManager.RequestSpawnProjectile(fx);
        fxRoot.transform.position = _transform.position;
        fxRoot.transform.rotation = fx.transform.rotation;
    }

    protected virtual void SelfDestruct()
    {
        // The pending timer is cancelled so that a despawned, pooled object is not despawned a
        // second time later.
        CancelInvoke("SelfDestruct");
        EventManager.DespawnProjectile(this._transform.gameObject);
    }

    public void DoSelfDestruct()
    {
        this.SelfDestruct();
    }
}
