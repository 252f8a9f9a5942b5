/*
 * Serializable item kinds, with None first, then cannons, hulls, beds and chests.
 */
using System;
using UnityEngine;

[Serializable]
public enum Items
{
    None,
    Cannon,
    Hull,
    Beds,
    Chests
}
