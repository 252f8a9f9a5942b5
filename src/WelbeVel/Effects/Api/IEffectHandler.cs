using UnityEngine;

namespace WelbeVel.Effects.Api
{
    /// <summary>
    /// In addition: Pause, Stop, Play, Play, Play, IsPlaying, CountAlive
    /// </summary>
    public interface IEffectHandler
    {
        // ID Of the IEffectHandler
        int ID { get; }

        // Is true when something is playing
        bool IsPlaying { get; }

        // Counts how many is alive
        int CountAlive { get; }

        // Instantiates the IEffect's
        void Instantiation ( int id );

        // Plays effect(s).
        void Play ();

        // Plays effect in a position.
        // position Position where the effect will be instantiated at, or moved to if already instantiated.
        void Play ( Vector3 position );

        // Plays effect in a rotation/orientation.
        // position Position where the effect will be instantiated at, or moved to if already instantiated.
        // orientation  Rotation/Orientation of the effect
        void Play ( Vector3 position, Quaternion rotation );

        // Pauses effect
        void Pause ();

        // Stops effect
        void Stop ();
    }
}
