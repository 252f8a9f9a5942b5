/*
 * Component that a pool enables and disables, and that signals when it is done. Ready marks it as
 * no longer enabled, pushes it back to its pool when it was popped as automatic, and then raises
 * OnReady.
 */
using System;
using UnityEngine;
using WelbeVel.Pool.Api;

namespace WelbeVel.Pool.Impl
{
    public class PoolableItem : MonoBehaviour, IPoolableItem
    {
        public event Action OnReady;

        protected IPool _pool;
        protected bool _isAutomatic;
        protected bool _isEnabled;
        protected bool _isAlive;

        public GameObject GameObject { get { return gameObject; } }
        public Transform Transform { get { return transform; } }
        public bool IsAlive { get { return _isAlive; } }
        public IPool Pool { get { return _pool; } }
        public bool IsAutomatic { get { return _isAutomatic; } }
        public bool IsEnabled { get { return _isEnabled; } }

        public virtual void SetAutomaticState(bool state, IPool pool)
        {
            _isAutomatic = state;
            _pool = pool;
        }

        public virtual void ResetState()
        {
            // Only the pool link is cleared; _isAutomatic keeps its last value.
            _pool = null;
        }

        public virtual void Enable()
        {
            gameObject.SetActive(true);
            _isEnabled = true;
        }

        public virtual void Disable()
        {
            // _isEnabled stays true here; only Ready clears it.
            gameObject.SetActive(false);
        }

        public virtual void Ready()
        {
            _isEnabled = false;

            if (_isAutomatic && _pool != null)
            {
                // Push runs before OnReady, so listeners see the item already inactive and pushed
                // back.
                _pool.Push(this);
            }

            if (OnReady != null)
            {
                OnReady();
            }
        }
    }
}
