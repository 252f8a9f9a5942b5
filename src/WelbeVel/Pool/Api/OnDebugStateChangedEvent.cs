/*
 * Serializable UnityEvent that passes a pool's newly set debug flag.
 */
using UnityEngine.Events;

namespace WelbeVel.Pool.Api
{
    [System.Serializable] public class OnDebugStateChangedEvent : UnityEvent<bool> { }
}
