/*
 * Serializable parameterless UnityEvent raised once a pool has filled its initial items.
 */
using UnityEngine.Events;

namespace WelbeVel.Pool.Api
{
    [System.Serializable] public class OnInstantiatedEvent : UnityEvent { }
}
