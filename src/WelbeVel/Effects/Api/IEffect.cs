using UnityEngine;

namespace WelbeVel.Effects.Api
{
    /// <summary>
    /// In addition: Play, Pause, Stop, IsAlive
    /// </summary>
    public interface IEffect
    {
        /// <summary>
        /// GameObject and Transform are read-only, so callers cannot replace the effect's object
        /// through this interface.
        /// </summary>
        GameObject GameObject { get; }
        Transform Transform { get; }

        /// <summary>
        /// Determines whether this effect is alive (HasParticles and IsPlaying).
        /// </summary>
        bool IsAlive { get; }

        /// <summary>
        /// Plays effect
        /// </summary>
        void Play();

        /// <summary>
        /// Pauses effect
        /// </summary>
        void Pause();

        /// <summary>
        /// Stops effect
        /// </summary>
        void Stop();
    }
}
