/*
 * Abstract base for pools as MonoBehaviours: subclasses supply storage and creation, while this
 * class owns the UnityEvents, the debug logging and the null-prefab fallback. Subclasses call the
 * protected hooks, such as Instantiated and Popped, to raise the matching event, and destroying
 * the component calls Clean. The Pop overloads that take a position and rotation return null here
 * unless a subclass overrides them.
 */
using UnityEngine;
using WelbeVel.Pool.Api;

namespace WelbeVel.Pool.Impl
{
    public abstract class PoolBase : MonoBehaviour, IPool
    {
        public OnInstantiatedEvent OnInstantiatedEvent;
        public OnCleanedEvent OnCleanedEvent;
        public OnPoppedEvent OnPoppedEvent;
        public OnPushedEvent OnPushedEvent;
        public OnDebugStateChangedEvent OnDebugStateChangedEvent;

        /// <summary>
        /// Gates DebugLog output; it is set through SetDebug.
        /// </summary>
        protected bool _isDebugging;

        public abstract int Count { get; }
        public abstract int AliveCount { get; }

        public void SetDebug(bool debugState)
        {
            _isDebugging = debugState;
            // The event fires on every call, even when the value does not change.
            DebugStateChanged(_isDebugging);
        }

        public abstract void Instantiation(IPoolableItem prefab, int capacity, bool resizable);
        public abstract void Instantiation(IPoolableItem prefab, int capacity, bool resizable, bool debugState);
        public abstract void Instantiation(IPoolableItem prefab, int capacity, bool resizable, bool usePoolAsParent, bool debugState);
        public abstract IPoolableItem Pop();
        public abstract IPoolableItem Pop(bool handleAutomatic);

        public virtual IPoolableItem Pop(Vector3 position)
        {
            // Returns null without taking an item from the pool.
            return null;
        }

        public virtual IPoolableItem Pop(Vector3 position, bool handleAutomatic)
        {
            return null;
        }

        public virtual IPoolableItem Pop(Vector3 position, Quaternion rotation)
        {
            return null;
        }

        public virtual IPoolableItem Pop(Vector3 position, Quaternion rotation, bool handleAutomatic)
        {
            return null;
        }

        public abstract void Push(IPoolableItem item);

        protected void DebugLog(string message)
        {
            if (_isDebugging)
            {
                // Uses Unity console rich text: the pool's name in green, then the message in
                // bold.
                Debug.Log(string.Format("<color=green>{0}</color> - <b>{1}</b>", this, message));
            }
        }

        protected abstract IPoolableItem ReturnNewItem();

        protected IPoolableItem HandleNullPrefab()
        {
            // Each call creates a separate new GameObject in the scene with only a PoolableItem
            // added.
            return new GameObject().AddComponent<PoolableItem>();
        }

        protected abstract void Clean();

        protected virtual void OnDestroy()
        {
            // Subclasses implement Clean to destroy their items when the pool component is
            // destroyed.
            Clean();
        }

        protected virtual void Instantiated()
        {
            // Each event hook invokes its UnityEvent only when the field is set.
            if (OnInstantiatedEvent != null)
            {
                OnInstantiatedEvent.Invoke();
            }
        }

        protected virtual void Cleaned()
        {
            if (OnCleanedEvent != null)
            {
                OnCleanedEvent.Invoke();
            }
        }

        protected virtual void Popped(IPoolableItem poolableItem)
        {
            if (OnPoppedEvent != null)
            {
                OnPoppedEvent.Invoke(poolableItem);
            }
        }

        protected virtual void Pushed(IPoolableItem poolableItem)
        {
            if (OnPushedEvent != null)
            {
                OnPushedEvent.Invoke(poolableItem);
            }
        }

        protected virtual void DebugStateChanged(bool state)
        {
            if (OnDebugStateChangedEvent != null)
            {
                OnDebugStateChangedEvent.Invoke(state);
            }
        }
    }
}
