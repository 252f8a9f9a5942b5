/*
 * Base MonoBehaviour that wraps an EffectHandlerCollection on the same GameObject and forwards
 * integer-ID play, pause and stop calls to it. Awake finds or adds the collection and initialises
 * it, then calls the virtual Instantiation, where subclasses register handlers through Add. Add
 * gives each handler its ID before storing it. DebugLog writes output only when _isDebugging is
 * set.
 */
using UnityEngine;
using WelbeVel.Effects.Impl;

public class EffectsHandler : MonoBehaviour
{
  [SerializeField] protected bool _isDebugging; 

  protected EffectHandlerCollection _collection;

  public EffectHandlerCollection Collection
  {
    get { return this._collection; }
  }

  public int CountAlive(int id)
  {
    return this._collection.CountAlive(id);
  }
  public bool IsPlaying(int id)
  {
    return this._collection.IsPlaying(id);
  }
  public void Play(int id)
  {
    if(this._collection != null)
    {
      this._collection.Play(id);
    }
  }
  public void Play(int id, Vector3 position)
  {
    if (this._collection != null)
    {
      this._collection.Play(id, position);
    }
  }
  public void Play(int id, Vector3 position, Quaternion rotation)
  {
    if (this._collection != null)
    {
      this._collection.Play(id, position, rotation);
    }
  }
  public void Pause(int id)
  {
    if (this._collection != null)
    {
      this._collection.Pause(id);
    }
  }
  public void Stop(int id)
  {
    if (this._collection != null)
    {
      this._collection.Stop(id);
    }
  }

  /// <summary>
  /// The collection must exist and be initialised before the subclass hook runs, because Add
  /// refuses to register anything while _collection is null.
  /// </summary>
  protected void Awake()
  {
    if (this._collection == null)
    {
      this._collection = this.GetComponent<EffectHandlerCollection>();

      if(this._collection == null)
      {
        this._collection = this.gameObject.AddComponent<EffectHandlerCollection>();
      }
    }
    this._collection.Instantiation(this._isDebugging);

    this.Instantiation();
  }

  protected virtual void Instantiation()
  {

  }

  protected void Add(int id, EffectHandlerBase effectHandler)
  {
    if (!this.CheckCollection()) { return; }

    if(effectHandler == null)
    {
      this.DebugLog("effectHandler is null");
      return;
    }

    // The handler receives its ID before the collection stores it.
    effectHandler.Instantiation(id);

    this._collection.Add(id, effectHandler);
  }

  protected void DebugLog(string message)
  {
    if (this._isDebugging)
    {
      Debug.Log(string.Format("<color=blue>{0}</color> - <b>{1}</b>", this, message));
    }
  }

  protected bool CheckCollection()
  {
    if(this._collection == null)
    {
      this.DebugLog("EffectHandlerCollection is null, did you linked it in the inspector?");
      return false;
    }
    return true;
  }
}
