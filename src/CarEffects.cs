/*
 * Maps a fixed set of car effects, each assigned in the inspector, onto integer IDs in the base
 * handler's collection, so callers can drive them by enum instead of by ID. Instantiation runs
 * from the base Awake. It registers each assigned collision handler under its enum value and each
 * exhaust handler under its own ID from GetExhaustSmokeID, so several exhaust effects sit behind
 * one enum value. Play, Pause and Stop turn an ExhaustSmoke request into one call per exhaust ID
 * and pass any other type through as its enum value.
 */
using UnityEngine;
using WelbeVel.Effects.Impl;

public class CarEffects : EffectsHandler
{
  public enum EffectType
  {
    CollisionHit, 
    CollisionCriticalHit, 
    CollisionLooping, 

    ExhaustSmoke
  }

  /// <summary>
  /// Offset that keeps exhaust IDs clear of the enum values 0 to 3: with ExhaustSmoke equal to 3,
  /// exhaust index 0 gets ID 13 and index 1 gets ID 14.
  /// </summary>
  private const int BaseExhaustID = 10;

  [SerializeField] protected EffectHandlerBase _collisionHit;
  [SerializeField] protected EffectHandlerBase _collisionCriticalHit;
  [SerializeField] protected EffectHandlerBase _collisionLooping;
  [SerializeField]
  protected EffectHandlerBase[] _exhaustSmokes;

  public EffectHandlerBase CollisionHit
  {
    get { return this._collisionHit; }
  }
  public EffectHandlerBase CollisionCriticalHit
  {
    get { return this._collisionCriticalHit; }
  }
  public EffectHandlerBase CollisionLooping
  {
    get { return this._collisionLooping; }
  }
  public EffectHandlerBase[] ExhaustSmokes
  {
    get { return this._exhaustSmokes; }
  }

  public int GetCountAlive(EffectType effectType)
  {
    return this._collection.CountAlive((int)effectType);
  }
  public bool IsPlaying(EffectType effectType)
  {
    return this.IsPlaying((int)effectType);
  }
  public void Play(EffectType effectType)
  {
    if (effectType == EffectType.ExhaustSmoke)
    {
      // ExhaustSmoke itself is never registered as an ID, so the call is repeated for each exhaust
      // index instead.
      for(int i = 0; i < this._exhaustSmokes.Length; i++)
      {
        this.Play(this.GetExhaustSmokeID(i));
      }
    }
    else
    {
      this.Play((int)effectType);
    }
  }
  public void Play(EffectType effectType, Vector3 position)
  {
    if(effectType == EffectType.ExhaustSmoke)
    {
      for (int i = 0; i < this._exhaustSmokes.Length; i++)
      {
        this.Play(this.GetExhaustSmokeID(i), position);
      }
    }
    else
    {
      this.Play((int)effectType, position);
    }
  }
  public void Play(EffectType effectType, Vector3 position, Quaternion rotation)
  {
    if (effectType == EffectType.ExhaustSmoke)
    {
      for (int i = 0; i < this._exhaustSmokes.Length; i++)
      {
        this.Play(this.GetExhaustSmokeID(i), position, rotation);
      }
    }
    else
    {
      this.Play((int)effectType, position, rotation);
    }
  }
  public void Pause(EffectType effectType)
  {
    if (effectType == EffectType.ExhaustSmoke)
    {
      for (int i = 0; i < this._exhaustSmokes.Length; i++)
      {
        this.Pause(this.GetExhaustSmokeID(i));
      }
    }
    else
    {
      this.Pause((int)effectType);
    }
  }
  public void Stop(EffectType effectType)
  {
    if (effectType == EffectType.ExhaustSmoke)
    {
      for (int i = 0; i < this._exhaustSmokes.Length; i++)
      {
        this.Stop(this.GetExhaustSmokeID(i));
      }
    }
    else
    {
      this.Stop((int)effectType);
    }
  }

  /// <summary>
  /// Null slots are skipped, so an unassigned field leaves its ID absent from the collection.
  /// </summary>
  protected override void Instantiation()
  {
    if(this._collisionHit != null)
    {
      this.Add((int)EffectType.CollisionHit, this._collisionHit);
    }
    if(this._collisionCriticalHit != null)
    {
      this.Add((int)EffectType.CollisionCriticalHit, this._collisionCriticalHit);
    }
    if(this._collisionLooping != null)
    {
      this.Add((int)EffectType.CollisionLooping, this._collisionLooping);
    }
    if(this._exhaustSmokes != null)
    {
      for (int i = 0; i < this._exhaustSmokes.Length; i++)
      {
        this.Add(this.GetExhaustSmokeID(i), this._exhaustSmokes[i]);
      }
    }
  }

  /// <summary>
  /// Adds the enum value 3 to BaseExhaustID plus the index, so i = 2 gives 3 + 12 = 15.
  /// GetEffectType turns such an ID into an unnamed enum value, not into ExhaustSmoke.
  /// </summary>
  protected int GetExhaustSmokeID(int i)
  {
    return (int)(EffectType.ExhaustSmoke + (BaseExhaustID + i));
  }
  protected EffectType GetEffectType(int id)
  {
    return (EffectType)id;
  }
  protected int GetID(EffectType effectType)
  {
    return (int)effectType;
  }
}
