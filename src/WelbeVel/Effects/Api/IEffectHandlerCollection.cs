using UnityEngine;

namespace WelbeVel.Effects.Api
{
    /// <summary>
    /// In addition:  Pause, Stop, Play, Play, Play, IsPlaying, PlayAll, PauseAll, StopAll.
    /// </summary>
    public interface IEffectHandlerCollection
    {
        // Count
        int Count { get; }

        // Instantiates the ParticleEffects
        void Instantiation ();

        // Instantiates the ParticleEffects set to the debugstate.
        void Instantiation ( bool debugState );

        // Add IEffectHandler to the collection.
        void Add ( int id, IEffectHandler effectHandler );

        // Removes IEffectHandler from the collection, with the id you have specified.
        void Remove ( int id );

        // Clears the internal dictionary.
        void Clear ();

        // Determines whether the effecthandler with :id is playing.
        // <returns><c>true</c> if it is playing the specified id; otherwise, <c>false</c>.</returns>
        bool IsPlaying ( int id );

        // Plays effects with specificed id.
        void Play ( int id );

        // Plays effect in a position.
        // position Position where the effect will be instantiated at, or moved to if already instantiated.
        void Play ( int id, Vector3 position );

        // Plays effect in a rotation/orientation.
        // position Position where the effect will be instantiated at, or moved to if already instantiated.
        // orientation  Rotation/Orientation of the effect
        void Play ( int id, Vector3 position, Quaternion rotation );

        // Pauses IEffectHandler with specificed id.
        void Pause ( int id );

        // Stops IEffectHandler with specificed id.
        void Stop ( int id );

        // Plays all effects in the effecthandler.
        void PlayAll ();

        // Pause all effects in the effecthandler.
        void PauseAll ();

        // Stops all effects in the effecthandler.
        void StopAll ();

        // Activate DebugState to all IEffectHandler's
        void SetDebug ( bool debugState );
    }
}
