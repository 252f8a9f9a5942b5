/*
 * Effect handler that takes a new effect instance from a pool on each Play call and keeps every
 * live instance in a queue, in the order they started. Instantiation sets the ID, creates the
 * queue and prepares the pool, so it must run before Play, Pause, Stop or IsPlaying. Each
 * instance's ready event reaches its Container, which unsubscribes and asks the owner to drop it
 * from the queue. Pause, Stop and the alive queries work on whatever is still queued.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Effects.Api;
using WelbeVel.Effects.Impl;
using WelbeVel.Pool.Api;
using WelbeVel.Pool.Impl;

public class PoolableEffectHandler : EffectHandlerBase
{
  [SerializeField] private PoolBase _pool;
  [SerializeField] private PoolableEffect _prefab;
  [SerializeField] private int _capacity;
  [SerializeField] private bool _resizable; 

  private Queue<Container> _queue;
  private bool _isPlaying;

  public override int ID
  {
    get { return this._id; }
  }
  public override bool IsPlaying
  {
    get 
    {
      bool isPlaying = false;

      // Only the oldest queued instance is checked; newer ones are not looked at.
      if(this._queue.Count > 0)
      {
        isPlaying = this._queue.Peek().Effect.IsAlive;
      }


      return isPlaying;
    }
  }
  public override int CountAlive
  {
    get
    {
      int countAlive = 0;
      if(this._queue != null)
      {
        foreach (Container container in this._queue)
        {
          if (container.Effect.IsAlive)
          {
            countAlive++;
          }
        }
      }

      return countAlive;
    }
  }

  public override void Instantiation(int id)
  {
    this._id = id;
    this._queue = new Queue<Container>();

    this._pool.Instantiation(this._prefab, this._capacity, this._resizable);
  }

  public override void Play()
  {
    this.Play(Vector3.zero, Quaternion.identity);
  }
  public override void Play(Vector3 position)
  {
    this.Play(position, Quaternion.identity);
  }
  public override void Play(Vector3 position, Quaternion rotation)
  {
    // Every instance still queued is restarted before the new one is added, so one Play call
    // affects all live instances.
    if(this._queue.Count > 0)
    {
      foreach (Container container in this._queue)
      {
        if (container.Effect != null)
        {
          container.Effect.Play();
        }
      }
    }

    Container container1 = new Container();
    container1.PoolableItem = this._pool.Pop(true);
    // Each instance's ready event removes that instance from the queue, whatever order they finish in.
    container1.Owner = this;
    container1.PoolableItem.OnReady += container1.OnReady;
    container1.Effect = container1.PoolableItem.GameObject.GetComponent<IEffect>();
    if(container1.Effect != null)
    {
      container1.Effect.Transform.position = position;
      container1.Effect.Transform.rotation = rotation;
      container1.Effect.Play();
    }

    this._queue.Enqueue(container1);
  }
  public override void Pause()
  {
    foreach (Container container in this._queue)
    {
      if(container.Effect != null)
      {
        container.Effect.Pause();
      }
    }
  }
  public override void Stop()
  {
    foreach (Container container in this._queue)
    {
      if(container.Effect != null)
      {
        container.Effect.Stop();
      }
    }
  }

  /// <summary>
  /// Cycles the queue once, putting back every item except the given one, which keeps the others in
  /// order: removing B from A, B, C leaves A, C.
  /// </summary>
  private void RemoveContainer(Container container)
  {
    int count = this._queue.Count;
    for (int i = 0; i < count; i++)
    {
      Container item = this._queue.Dequeue();
      if (item != container)
      {
        this._queue.Enqueue(item);
      }
    }
  }

  public class Container
  {
    public IEffect Effect;
    public IPoolableItem PoolableItem;
    public PoolableEffectHandler Owner;

    public void OnReady()
    {
      // Unsubscribing first stops a later reuse of the same pooled item from calling back into
      // this old container.
      this.PoolableItem.OnReady -= this.OnReady;
      this.Owner.RemoveContainer(this);
    }
  }
}
