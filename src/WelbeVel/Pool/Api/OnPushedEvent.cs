/*
 * Serializable UnityEvent passing the item a pool has just taken back.
 */
using UnityEngine.Events;

namespace WelbeVel.Pool.Api
{
    [System.Serializable] public class OnPushedEvent : UnityEvent<IPoolableItem> { }
}
