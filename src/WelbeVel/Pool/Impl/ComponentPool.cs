/*
 * Queue-backed pool that creates copies of a prefab ahead of time, hands them out enabled and
 * takes them back disabled. Instantiation first destroys anything still queued from an earlier
 * setup, then fills the queue to capacity by pushing fresh items. Pop dequeues and can mark the
 * item as automatic, so that its Ready call pushes it back here; a resizable pool grows by one
 * item when empty. Only queued items are tracked, so items that are handed out are not counted or
 * destroyed by Clean.
 */
using System.Collections.Generic;
using UnityEngine;
using WelbeVel.Pool.Api;

namespace WelbeVel.Pool.Impl
{
    public class ComponentPool : PoolBase
    {
        public const int DefaultCapacity = 2;
        public const bool DefaultDebugState = true;
        public const bool DefaultUsePoolAsParent = true;

        private Queue<IPoolableItem> _queue;
        private int _capacity;
        private bool _resizable;
        private bool _usePoolAsParent;
        private IPoolableItem _prefab;

        /// <summary>
        /// Counts only the items waiting in the queue, not those handed out.
        /// </summary>
        public override int Count
        {
            get { return _queue == null ? 0 : _queue.Count; }
        }

        public override int AliveCount
        {
            get
            {
                int aliveCount = 0;

                if (_queue != null)
                {
                    foreach (IPoolableItem item in _queue)
                    {
                        if (item.IsAlive)
                        {
                            ++aliveCount;
                        }
                    }
                }

                return aliveCount;
            }
        }

        public override void Instantiation(IPoolableItem prefab, int capacity, bool resizable)
        {
            Instantiation(prefab, capacity, resizable, DefaultUsePoolAsParent, DefaultDebugState);
        }

        public override void Instantiation(IPoolableItem prefab, int capacity, bool resizable, bool debugState)
        {
            Instantiation(prefab, capacity, resizable, DefaultUsePoolAsParent, debugState);
        }

        public override void Instantiation(IPoolableItem prefab, int capacity, bool resizable, bool usePoolAsParent, bool debugState)
        {
            if (_queue != null)
            {
                Clean();
            }

            _prefab = prefab;
            _queue = new Queue<IPoolableItem>();
            _resizable = resizable;
            _capacity = capacity;
            _usePoolAsParent = usePoolAsParent;

            SetDebug(debugState);

            // A null prefab is allowed: ReturnNewItem then builds a bare GameObject with a
            // PoolableItem for each slot.
            if (prefab == null)
            {
                DebugLog("Prefab can't be null, will be handled by instantiated a empty gameobject with a PoolableItem script on it");
            }

            // A capacity of zero or less falls back to 2, so a capacity of -3 still creates 2
            // items.
            if (_capacity <= 0)
            {
                _capacity = DefaultCapacity;
                DebugLog("Capacity is lower or equal then 0, so it's set to the default value of " + DefaultCapacity);
            }

            for (int i = 0; i < _capacity; ++i)
            {
                // Every new item goes through Push, so it starts out reset and inactive.
                Push(ReturnNewItem());
            }

            Instantiated();
        }

        public override IPoolableItem Pop()
        {
            return Pop(false);
        }

        public override IPoolableItem Pop(bool handleAutomatic)
        {
            IPoolableItem result = null;

            // An empty resizable pool makes one more item and raises its capacity; a fixed pool
            // stays empty here.
            if (_resizable)
            {
                if (Count <= 0)
                {
                    Push(ReturnNewItem());
                    ++_capacity;
                }
            }

            if (Count > 0)
            {
                result = _queue.Dequeue();

                if (handleAutomatic)
                {
                    result.SetAutomaticState(true, this);
                }

                result.Enable();
                Popped(result);
            }

            // When nothing could be dequeued, the fallback is a new bare GameObject that is not
            // parented, not enabled through Enable and not reported by Popped.
            return result ?? HandleNullPrefab();
        }

        public override IPoolableItem Pop(Vector3 position)
        {
            return Pop(position, false);
        }

        public override IPoolableItem Pop(Vector3 position, bool handleAutomatic)
        {
            // Pop always returns an item because of the fallback, so the transform can be set
            // directly.
            IPoolableItem result = Pop(handleAutomatic);
            result.Transform.position = position;
            return result;
        }

        public override IPoolableItem Pop(Vector3 position, Quaternion rotation)
        {
            return Pop(position, rotation, false);
        }

        public override IPoolableItem Pop(Vector3 position, Quaternion rotation, bool handleAutomatic)
        {
            IPoolableItem result = Pop(handleAutomatic);
            result.Transform.position = position;
            result.Transform.rotation = rotation;
            return result;
        }

        /// <summary>
        /// Push needs Instantiation to have run first, because _queue is created there.
        /// </summary>
        public override void Push(IPoolableItem item)
        {
            // ResetState clears the item's pool link, so the item returns itself automatically
            // only after a later Pop with handleAutomatic.
            item.ResetState();
            item.Disable();
            _queue.Enqueue(item);
            Pushed(item);
        }

        protected override IPoolableItem ReturnNewItem()
        {
            // Instantiate clones the prefab's whole GameObject, and the clone's IPoolableItem
            // component is what gets pooled.
            IPoolableItem item = _prefab != null ? Instantiate(_prefab.GameObject).GetComponent<IPoolableItem>() : HandleNullPrefab();

            if (_usePoolAsParent)
            {
                item.Transform.SetParent(transform);
            }

            return item;
        }

        protected override void Clean()
        {
            foreach (IPoolableItem item in _queue)
            {
                Destroy(item.GameObject);
            }

            _queue.Clear();
            Cleaned();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
