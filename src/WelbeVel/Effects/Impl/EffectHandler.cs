/*
 * Drives one effect prefab through its IEffect component, as a concrete EffectHandlerBase. Awake
 * fetches the IEffect from the assigned GameObject. Both shorter Play overloads fill in this
 * transform's position or rotation and funnel into Play(position, rotation), which starts the
 * effect and then moves this handler's transform. Playing state is a local flag: Play sets it,
 * Pause and Stop clear it, and CountAlive derives 0 or 1 from it. If no IEffect was found, every
 * call logs an error and returns without changing state.
 */
using UnityEngine;
using WelbeVel.Effects.Api;

namespace WelbeVel.Effects.Impl
{
    public class EffectHandler : EffectHandlerBase
    {
        /// <summary>
        /// _id is set only by Instantiation, so it stays 0 until that call.
        /// </summary>
        public override int ID { get { return _id; } }
        public override bool IsPlaying { get { return _isPlaying; } }
        /// <summary>
        /// Follows the local flag, not the particles. An effect that ends by itself still counts as
        /// 1 until Pause or Stop is called.
        /// </summary>
        public override int CountAlive { get { return _isPlaying ? 1 : 0; } }

        [SerializeField]
        private GameObject _effectGO;

        private IEffect _effect;

        private bool _isPlaying;

        #region [IEffectHandler]
        #region [Funcs]
        public override void Instantiation(int id)
        {
            _id = id;
        }
        #endregion
        #endregion

        #region [PublicFuncs]
        public override void Play()
        {
            // Uses the handler's current position and rotation, so the effect plays where the
            // handler already stands.
            Play(transform.position, transform.rotation);
        }

        public override void Play(Vector3 position)
        {
            Play(position, transform.rotation);
        }

        public override void Play(Vector3 position, Quaternion rotation)
        {
            if (_effect == null)
            {
                Debug.LogError("_effect is null, does the prefab has an IEffect script on it?");
                return;
            }
            _effect.Play();
            transform.position = position;
            transform.rotation = rotation;
            // The flag is set only after a successful Play. The early return above leaves
            // IsPlaying unchanged.
            _isPlaying = true;
        }

        public override void Pause()
        {
            if (_effect == null)
            {
                Debug.LogError("_effect is null, does the prefab has an IEffect script on it?");
                return;
            }
            _effect.Pause();
            _isPlaying = false;
        }

        public override void Stop()
        {
            if (_effect == null)
            {
                Debug.LogError("_effect is null, does the prefab has an IEffect script on it?");
                return;
            }
            _effect.Stop();
            _isPlaying = false;
        }
        #endregion

        #region [PrivateFuncs]
        private void Awake()
        {
            if (_effectGO == null)
            {
                Debug.LogError("_effectGO is null, did you forgot to drag in a prefab in to inspector");
                return;
            }

            // GetComponent searches only _effectGO itself, not its children. If no IEffect is
            // there, _effect stays null and later calls log instead of playing.
            _effect = _effectGO.GetComponent<IEffect>();
        }
        #endregion
    }
}
