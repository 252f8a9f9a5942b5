/*
 * Pooled wrapper around a ParticleSystem that forwards play, pause and stop to it, including its
 * child systems when _withChildren is set. If no system is assigned, the first ParticleSystem
 * found on this object or its children is used; this lookup is repeated on Awake and on every
 * enable. While the item is enabled, Update copies the system's alive state into _isAlive and
 * calls Ready once the particles have died out.
 */
using UnityEngine;
using WelbeVel.Effects.Api;
using WelbeVel.Pool.Impl;

public class PoolableEffect : PoolableItem, IEffect
{
  [SerializeField] private ParticleSystem _particleSystem;
  [SerializeField] private bool _withChildren;

  private void Awake()
  {
    this.GetParticleSystem();
  }
  private void OnEnable()
  {
    this.GetParticleSystem();
  }

  public void Pause()
  {
    if(this._particleSystem != null)
    {
      this._particleSystem.Pause(this._withChildren);
    }
  }
  public void Play()
  {
    if (this._particleSystem != null)
    {
      this._particleSystem.Play(this._withChildren);
    }
  }
  public void Stop()
  {
    if (this._particleSystem != null)
    {
      this._particleSystem.Stop(this._withChildren);
    }
  }

  private void GetParticleSystem()
  {
    if(this._particleSystem == null)
    {
      this._particleSystem = this.GetComponentInChildren<ParticleSystem>();
    }
  }
  
  private void Update()
  {
    if (!this._isEnabled || this._particleSystem == null) { return; }

    this._isAlive = this._particleSystem.IsAlive(this._withChildren);

    if (!this._isAlive) { this.Ready(); }

  }

  public override void ResetState()
  {
    base.ResetState();
  }
}
