/*
 * Serializable UnityEvent passing the item a pool has just handed out.
 */
using UnityEngine.Events;

namespace WelbeVel.Pool.Api
{
    [System.Serializable] public class OnPoppedEvent : UnityEvent<IPoolableItem> { }
}
