/*
 * Selects which transform or rigidbody state is synchronized, or None.
 */
using UnityEngine;

namespace DaldeRio.Networking
{
    public enum SyncType
    {
        None,
        LocalPosition,
        LocalEuler,
        PositionAndEuler,
        Rigidbody2D,
        Rigidbody3D
    }
}
