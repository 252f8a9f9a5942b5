/*
 * Abstract base for effect handlers that implement IEffectHandler. Subclasses supply the ID,
 * playing state, alive count, Instantiation, Play, Pause and Stop. The two positioned Play
 * overloads default to empty bodies. _id is held here for subclasses to set.
 */
using UnityEngine;
using WelbeVel.Effects.Api;

namespace WelbeVel.Effects.Impl
{
    public abstract class EffectHandlerBase : MonoBehaviour, IEffectHandler
    {
        #region [Variables]
        protected int _id;
        #endregion

        #region [IEffectHandler]
        #region [Accessors]
        public abstract int ID { get; }
        public abstract bool IsPlaying { get; }
        public abstract int CountAlive { get; }
        #endregion
        #region [Funcs]
        public abstract void Instantiation(int id);
        #endregion
        #endregion

        #region [PublicFuncs]
        public abstract void Play();

        /// <summary>
        /// The empty default means a subclass that does not override this silently ignores
        /// positioned play requests.
        /// </summary>
        public virtual void Play(Vector3 position)
        {

        }

        public virtual void Play(Vector3 position, Quaternion rotation)
        {

        }

        public abstract void Pause();

        public abstract void Stop();
        #endregion
    }
}
