/*
 * Wraps one ParticleSystem behind IEffect. Pause, Play and Stop forward to the system, and the
 * _withChildren flag decides whether child systems follow. Each of them does nothing when no
 * system is found. If none is assigned in the inspector, the system is looked up among this object
 * and its children on Awake and again on every enable.
 */
using UnityEngine;
using WelbeVel.Effects.Api;

namespace WelbeVel.Effects.Impl
{
    public class Effect : MonoBehaviour, IEffect
    {
        public GameObject GameObject { get { return gameObject; } }
        public Transform Transform { get { return transform; } }

        /// <summary>
        /// Reports false when there is no particle system; otherwise it reflects the system's own
        /// playing state.
        /// </summary>
        public bool IsAlive { get { return _particleSystem != null ? _particleSystem.isPlaying : false; } }

        [SerializeField]
        private ParticleSystem _particleSystem;

        [SerializeField]
        private bool _withChildren;

        private bool _isPlaying;

        public void Pause()
        {
            if (_particleSystem != null)
            {
                _particleSystem.Pause(_withChildren);
            }
        }

        public void Play()
        {
            if (_particleSystem != null)
            {
                _particleSystem.Play(_withChildren);
            }
        }

        public void Stop()
        {
            if (_particleSystem != null)
            {
                _particleSystem.Stop(_withChildren);
            }
        }

        #region [PrivateFuncs]
        private void Awake()
        {
            GetParticleSystem();
        }

        private void OnEnable()
        {
            GetParticleSystem();
        }

        private void GetParticleSystem()
        {
            // An inspector-assigned system is kept, and the lookup only fills a missing reference.
            // GetComponentInChildren also searches this GameObject itself.
            if (_particleSystem == null)
            {
                _particleSystem = GetComponentInChildren<ParticleSystem>();
            }
        }
        #endregion
    }
}
